// User-defined screens, their field definitions and a module's field values through UserDefinedScreenManager.
using System;
using System.Linq;
using GALRENO.CentralServices.UserDefinedScreens;
using GALRENO.UniformAppServices;
using NullableTypes;
using Xunit;

namespace GALRENO.CentralServices.Tests
{
	/// <summary>
	/// Each test makes a fresh screen with NewScreen and works with the keys it returns. Those keys
	/// follow the insert order, not the sequence numbers.
	/// </summary>
	public class UserDefinedScreenTests
	{
		/// <summary>A screen with fields (sequence, name 1, name 2) inserted out of order; returns the screen name and field keys.</summary>
		static string NewScreen(out string[] fieldKeys)
		{
			string screen = TestDb.Unique("S");
			TestDb.Exec("insert into CNUDSCREEN (SCREENNAME, SUBSYS, SCREENTITLE) values (@p0, 'PL', 'Extra details')", screen);
			// Each row is sequence, FIELDNAME1 (also used as CAPTION1) and FIELDNAME2. They are
			// inserted as 20, 10, 30, so keys[0] is COLOUR, keys[1] is HEIGHT and keys[2] is
			// WIDTH.
			var fields = new[] { new object[] { 20m, "COLOUR", "SHADE" }, new object[] { 10m, "HEIGHT", null }, new object[] { 30m, "WIDTH", "BREADTH" } };
			fieldKeys = fields.Select(f => TestDb.Unique("F")).ToArray();
			for (int i = 0; i < fields.Length; i++)
				TestDb.Exec("insert into CNUDFIELD (KEYVAL, SCREENNAME, SEQNO, CAPTION1, FIELDNAME1, FIELDNAME2, REPEATS) values (@p0, @p1, @p2, @p3, @p3, @p4, 'T')",
					fieldKeys[i], screen, fields[i][0], fields[i][1], fields[i][2]);
			return screen;
		}

		static void AddValue(string fieldKey, string moduleKey, string value)
		{
			// PKEYVAL ties the value to a field definition, and MDKEYVAL ties it to the module
			// record it belongs to.
			TestDb.Exec("insert into CNUDVALUE (KEYVAL, PKEYVAL, MDKEYVAL, VALUE1) values (@p0, @p1, @p2, @p3)", TestDb.Unique("V"), fieldKey, moduleKey, value);
		}

		[Fact]
		public void ScreenIsFetchedByUpperCasedNameWithDefinitionsInSequence()
		{
			string[] keys;
			string screen = NewScreen(out keys);
			using (var session = TestDb.Session())
			{
				// The lowercased name is still found, since the lookup upper-cases it.
				UserDefinedScreen s = UserDefinedScreenManager.FetchUserDefinedScreenDefinition(session, screen.ToLower());
				Assert.Equal(new[] { screen, "PL", "Extra details" }, new[] { s.ScreenName, s.InternalModuleCode, s.ScreenTitle });
				var defs = s.FieldDefinitions.Cast<FieldDefinition>().ToArray();
				// Definitions come back in SEQNO order: HEIGHT at 10, COLOUR at 20, WIDTH at 30.
				Assert.Equal(new[] { "HEIGHT", "COLOUR", "WIDTH" }, defs.Select(d => d.FieldName1).ToArray());
				// So defs[0] holds keys[1], and the 'T' in REPEATS reads as
				// TrueFalseFieldValue.True.
				Assert.Equal(new[] { keys[1], "SHADE", "30", "True" },
					new[] { defs[0].TechnicalKey, defs[1].FieldName2, defs[2].SequenceNumber.Value.ToString(), (defs[2].SupportsRepeats.Value == TrueFalseFieldValue.True).ToString() });
				// An unknown screen gives null, not an exception.
				Assert.Null(UserDefinedScreenManager.FetchUserDefinedScreenDefinition(session, TestDb.Unique("N")));
			}
		}

		[Fact]
		public void ScreenAndValuesFillEachDefinitionWithTheModuleKeysValues()
		{
			string[] keys;
			string screen = NewScreen(out keys);
			string module = TestDb.Unique("M"), other = TestDb.Unique("M");
			// For this module, COLOUR gets two values and WIDTH one; green belongs to another
			// module and must not appear.
			AddValue(keys[0], module, "red");
			AddValue(keys[0], module, "blue");
			AddValue(keys[2], module, "4 m");
			AddValue(keys[0], other, "green");
			using (var session = TestDb.Session())
			{
				UserDefinedScreen s = UserDefinedScreenManager.FetchUserDefinedScreenAndValues(session, screen, module);
				var values = s.FieldDefinitions.Cast<FieldDefinition>()
					.Select(d => string.Join(",", d.FieldValues.Cast<FieldValue>().Select(v => v.Value1).OrderBy(v => v))).ToArray();
				// HEIGHT has no values, yet it still has a collection, which joins to an empty
				// string.
				Assert.Equal(new[] { "", "blue,red", "4 m" }, values);
				// Index 1 is COLOUR after the sequence ordering.
				FieldValue red = ((FieldDefinition)s.FieldDefinitions[1]).FieldValues.Cast<FieldValue>().Single(v => v.Value1 == "red");
				Assert.Equal(new[] { keys[0], module }, new[] { red.FieldDefinitiionTechnicalKey, red.ModuleTechnicalKey });
				Assert.Null(UserDefinedScreenManager.FetchUserDefinedScreenAndValues(session, TestDb.Unique("N"), module));
			}
		}

		[Fact]
		public void FieldIsFoundBySequenceThenEitherNameAndArgumentsAreChecked()
		{
			string[] keys;
			string screen = NewScreen(out keys);
			using (var session = TestDb.Session())
			{
				UserDefinedScreen s = UserDefinedScreenManager.FetchUserDefinedScreenDefinition(session, screen);
				// The sequence wins: 30 finds WIDTH even though the name is HEIGHT. 99 matches
				// nothing, so the name HEIGHT is used instead.
				Assert.Equal("WIDTH", UserDefinedScreenManager.GetFieldDefinitionFromScreen(s, "HEIGHT", new NullableDecimal(30)).FieldName1);
				Assert.Equal("HEIGHT", UserDefinedScreenManager.GetFieldDefinitionFromScreen(s, "HEIGHT", new NullableDecimal(99)).FieldName1);
				// With no sequence, the name is also tried against FIELDNAME2, so SHADE finds
				// COLOUR and BREADTH finds WIDTH.
				Assert.Equal("COLOUR", UserDefinedScreenManager.GetFieldDefinitionFromScreen(s, "SHADE", NullableDecimal.Null).FieldName1);
				Assert.Equal("WIDTH", UserDefinedScreenManager.GetFieldDefinitionFromScreen(s, "BREADTH").FieldName1);
				Assert.Equal("HEIGHT", UserDefinedScreenManager.GetFieldDefinitionFromScreen(s, new NullableDecimal(10)).FieldName1);
				// When neither the sequence nor the name matches, null is returned.
				Assert.Null(UserDefinedScreenManager.GetFieldDefinitionFromScreen(s, "DEPTH", new NullableDecimal(99)));
				Assert.Null(UserDefinedScreenManager.GetFieldDefinitionFromScreen(s, new NullableDecimal(99)));

				// A null screen or session, or an empty name, throws ArgumentNullException. A
				// 13-character screen name is out of range for both fetches, and the values fetch
				// also refuses a null module key.
				Assert.Throws<ArgumentNullException>(() => UserDefinedScreenManager.GetFieldDefinitionFromScreen(null, "HEIGHT", NullableDecimal.Null));
				Assert.Throws<ArgumentNullException>(() => UserDefinedScreenManager.GetFieldDefinitionFromScreen(s, "", NullableDecimal.Null));
				Assert.Throws<ArgumentNullException>(() => UserDefinedScreenManager.FetchUserDefinedScreenDefinition(null, screen));
				Assert.Throws<ArgumentNullException>(() => UserDefinedScreenManager.FetchUserDefinedScreenDefinition(session, ""));
				Assert.Throws<ArgumentOutOfRangeException>(() => UserDefinedScreenManager.FetchUserDefinedScreenDefinition(session, "ABCDEFGHIJKLM"));
				Assert.Throws<ArgumentOutOfRangeException>(() => UserDefinedScreenManager.FetchUserDefinedScreenAndValues(session, "ABCDEFGHIJKLM", "K"));
				Assert.Throws<ArgumentNullException>(() => UserDefinedScreenManager.FetchUserDefinedScreenAndValues(session, screen, null));
			}
		}
	}
}
