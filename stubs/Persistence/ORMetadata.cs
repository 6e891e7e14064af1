// Stand-in for GALRENO.Persistence.ORMetadata (the maker's object/relational mapper, not available): the class maps,
// read from the XML mapping files (resources ending in "Mapping.xml") embedded in the mapped type's assembly.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;

namespace GALRENO.Persistence.ORMetadata
{
	public enum SqlDataType { String_Char, Varchar, SqlString, DateTime }

	public class ORMetadataException : Exception
	{
		public ORMetadataException(string message) : base(message) {}
	}

	public abstract class PrimaryKeyProperties {}
	public class NonAutogenPrimaryKey : PrimaryKeyProperties {}
	public class UniformKeyValPrimaryKey : PrimaryKeyProperties {}
	public class OracleSequencePrimaryKey : PrimaryKeyProperties { public string SequenceName; }
	public class SiblingCountPrimaryKey : PrimaryKeyProperties { public string CountColumnName; }

	public class UniformReferenceValuePrimaryKey : PrimaryKeyProperties
	{
		public string ModuleCode;
		public string CaseTypeMemberName;
		public MemberTypes CaseTypeMemberType;
	}

	public class ParentCountColumnPrimaryKey : PrimaryKeyProperties
	{
		public string ParentTable;
		public string ParentCountColumnName;
		public Join Join = new Join();
	}

	public class Join { public ArrayList KeyMappings = new ArrayList(); }

	public class KeyMapping
	{
		public string ParentKeyColumn;
		public string ChildKeyColumn;
	}

	public class PrimaryKey { public PrimaryKeyProperties PrimaryKeyProperties; }

	public class MemberToColumnMap
	{
		public string MemberName;
		public MemberTypes MemberType;
		public Type Type;
		public string TableName;
		public string ColumnName;
		/// <summary>Null for a member that is not part of the primary key.</summary>
		public PrimaryKey PrimaryKey;
	}

	/// <summary>A child object or collection that RetrieveObjectWithChildren fills.</summary>
	public class ChildMap
	{
		public MemberToColumnMap Member;
		public Type ChildType;
		public string ParentColumn;
		public string ChildColumn;
		public string OrderBy;
	}

	public class ClassToDbMap
	{
		public Type MappedType;
		public string RootTableName;
		public List<MemberToColumnMap> MemberMaps = new List<MemberToColumnMap>();
		public List<ChildMap> ChildMaps = new List<ChildMap>();

		public MemberToColumnMap[] GetPrimaryKeyMemberMaps(string tableName)
		{
			return MemberMaps.FindAll(m => m.PrimaryKey != null && InTable(m, tableName ?? RootTableName)).ToArray();
		}

		/// <summary>The member mapped to the column of the table; null when there is none.</summary>
		public MemberToColumnMap GetMemberMapByColumnName(string columnName, string tableName)
		{
			return MemberMaps.Find(m => string.Equals(m.ColumnName, columnName, StringComparison.OrdinalIgnoreCase)
				&& (tableName == null || InTable(m, tableName)));
		}

		public bool MemberMapExists(string columnName, string tableName)
		{
			return GetMemberMapByColumnName(columnName, tableName) != null;
		}

		internal MemberToColumnMap[] GetRootTableMemberMaps()
		{
			return MemberMaps.FindAll(m => InTable(m, RootTableName)).ToArray();
		}

		private static bool InTable(MemberToColumnMap m, string tableName)
		{
			return string.Equals(m.TableName, tableName, StringComparison.OrdinalIgnoreCase);
		}
	}

	public sealed class ORMetadataServer
	{
		private static readonly Dictionary<Assembly, Dictionary<Type, ClassToDbMap>> s_maps = new Dictionary<Assembly, Dictionary<Type, ClassToDbMap>>();

		private ORMetadataServer() {}

		public static ClassToDbMap GetClassToDbMap(Type type)
		{
			Dictionary<Type, ClassToDbMap> maps;
			lock (s_maps)
			{
				if (!s_maps.TryGetValue(type.Assembly, out maps))
				{
					maps = Load(type.Assembly);
					s_maps[type.Assembly] = maps;
				}
			}
			ClassToDbMap map;
			if (!maps.TryGetValue(type, out map))
				throw new ORMetadataException("No class-to-database mapping exists for type \"" + type.FullName + "\".");
			return map;
		}

		private static Dictionary<Type, ClassToDbMap> Load(Assembly assembly)
		{
			Dictionary<Type, ClassToDbMap> maps = new Dictionary<Type, ClassToDbMap>();
			foreach (string resource in assembly.GetManifestResourceNames())
			{
				if (!resource.EndsWith("Mapping.xml", StringComparison.OrdinalIgnoreCase))
					continue;
				XmlDocument doc = new XmlDocument();
				using (Stream stream = assembly.GetManifestResourceStream(resource))
					doc.Load(stream);
				foreach (XmlElement classNode in doc.SelectNodes("/mapping/class"))
				{
					ClassToDbMap map = new ClassToDbMap();
					map.MappedType = FindType(assembly, classNode.GetAttribute("type"));
					map.RootTableName = classNode.GetAttribute("table");
					foreach (XmlElement memberNode in classNode.SelectNodes("member"))
						map.MemberMaps.Add(LoadMember(map, memberNode));
					foreach (XmlElement childNode in classNode.SelectNodes("child"))
					{
						ChildMap child = new ChildMap();
						child.Member = NewMember(map, childNode.GetAttribute("member"));
						child.ChildType = FindType(assembly, childNode.GetAttribute("type"));
						string[] join = childNode.GetAttribute("join").Split('=');
						child.ParentColumn = join[0].Trim();
						child.ChildColumn = join[1].Trim();
						child.OrderBy = childNode.GetAttribute("order");
						map.ChildMaps.Add(child);
					}
					maps[map.MappedType] = map;
				}
			}
			return maps;
		}

		private static MemberToColumnMap LoadMember(ClassToDbMap map, XmlElement node)
		{
			MemberToColumnMap member = NewMember(map, node.GetAttribute("name"));
			member.ColumnName = node.GetAttribute("column");
			member.TableName = node.HasAttribute("table") ? node.GetAttribute("table") : map.RootTableName;
			PrimaryKeyProperties key = null;
			switch (node.GetAttribute("key"))
			{
				case "": break;
				case "NonAutogen": key = new NonAutogenPrimaryKey(); break;
				case "KeyVal": key = new UniformKeyValPrimaryKey(); break;
				case "Sequence":
					OracleSequencePrimaryKey sequence = new OracleSequencePrimaryKey();
					sequence.SequenceName = node.GetAttribute("sequence");
					key = sequence;
					break;
				case "SiblingCount":
					SiblingCountPrimaryKey sibling = new SiblingCountPrimaryKey();
					sibling.CountColumnName = node.GetAttribute("countColumn");
					key = sibling;
					break;
				case "RefVal":
					UniformReferenceValuePrimaryKey refVal = new UniformReferenceValuePrimaryKey();
					refVal.ModuleCode = node.GetAttribute("module");
					refVal.CaseTypeMemberName = node.GetAttribute("caseTypeMember");
					refVal.CaseTypeMemberType = NewMember(map, refVal.CaseTypeMemberName).MemberType;
					key = refVal;
					break;
				case "ParentCount":
					ParentCountColumnPrimaryKey parentCount = new ParentCountColumnPrimaryKey();
					parentCount.ParentTable = node.GetAttribute("parentTable");
					parentCount.ParentCountColumnName = node.GetAttribute("countColumn");
					foreach (string pair in node.GetAttribute("join").Split(';'))
					{
						KeyMapping mapping = new KeyMapping();
						mapping.ParentKeyColumn = pair.Split('=')[0].Trim();
						mapping.ChildKeyColumn = pair.Split('=')[1].Trim();
						parentCount.Join.KeyMappings.Add(mapping);
					}
					key = parentCount;
					break;
				default:
					throw new ORMetadataException("Unknown key kind \"" + node.GetAttribute("key") + "\" for " + map.MappedType.FullName + "." + member.MemberName + ".");
			}
			if (key != null)
			{
				member.PrimaryKey = new PrimaryKey();
				member.PrimaryKey.PrimaryKeyProperties = key;
			}
			return member;
		}

		private static MemberToColumnMap NewMember(ClassToDbMap map, string name)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			MemberToColumnMap member = new MemberToColumnMap();
			member.MemberName = name;
			FieldInfo field = map.MappedType.GetField(name, flags);
			PropertyInfo property = field == null ? map.MappedType.GetProperty(name, flags) : null;
			if (field == null && property == null)
				throw new ORMetadataException("Type \"" + map.MappedType.FullName + "\" has no member \"" + name + "\".");
			member.MemberType = field != null ? MemberTypes.Field : MemberTypes.Property;
			member.Type = field != null ? field.FieldType : property.PropertyType;
			return member;
		}

		private static Type FindType(Assembly assembly, string name)
		{
			Type type = assembly.GetType(name) ?? typeof(ORMetadataServer).Assembly.GetType(name);
			if (type == null)
				throw new ORMetadataException("Mapped type \"" + name + "\" was not found.");
			return type;
		}
	}
}
