/*
 * Holds the Type objects for UniformUser and UserRole as shared static read-only fields.
 */
using System;

namespace GALRENO.CentralServices.SC
{
	public class ScClassTypes
	{
		public static readonly Type UniformUser = typeof(UniformUser);
		public static readonly Type UserRole = typeof(UserRole);		
	}
}
