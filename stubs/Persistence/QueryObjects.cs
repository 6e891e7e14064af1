// Stand-in for GALRENO.Persistence.QueryObjects (the maker's object/relational mapper, not available): select
// statements, search conditions and expressions whose values are SQL text already quoted by the caller.
using System;
using System.Collections.Generic;
using GALRENO.Persistence.ORMetadata;

namespace GALRENO.Persistence.QueryObjects
{
	/// <summary>The equality operator, under each name its callers use.</summary>
	public enum ValueComparisonOperator { EqualTo, EQUALS = EqualTo, eq = EqualTo, Equals = EqualTo }

	/// <summary>The columns a select is ordered by, e.g. new OrderBys("SORTSEQ", "CODETEXT DESC").</summary>
	public class OrderBys
	{
		private readonly string[] m_columns;
		public OrderBys(params string[] columns) { m_columns = columns; }
		public override string ToString() { return string.Join(", ", m_columns); }
	}

	public class Expression
	{
		private string m_text = "";

		public void AppendBasicPredicate(string columnName, string comparisonOperator, string sqlValue)
		{
			And(columnName + " " + comparisonOperator + " " + sqlValue);
		}

		public void AppendBasicPredicate(string columnName, ValueComparisonOperator comparisonOperator, string sqlValue)
		{
			AppendBasicPredicate(columnName, "=", sqlValue);
		}

		/// <summary>Values, or one sub-select.</summary>
		public void AppendInPredicate(string columnName, params string[] sqlValues)
		{
			And(columnName + " IN (" + string.Join(", ", sqlValues) + ")");
		}

		public void AppendIsNullPredicate(string columnName)
		{
			And(columnName + " IS NULL");
		}

		public void AppendBetweenPredicate(string columnName, string sqlLow, string sqlHigh)
		{
			And(columnName + " BETWEEN " + sqlLow + " AND " + sqlHigh);
		}

		public void AppendANDExpression(Expression expression)
		{
			if (expression.m_text != "")
				And("(" + expression.m_text + ")");
		}

		public void AppendORExpression(Expression expression)
		{
			if (expression.m_text != "")
				m_text = m_text == "" ? expression.m_text : "(" + m_text + ") OR (" + expression.m_text + ")";
		}

		private void And(string predicate)
		{
			m_text = m_text == "" ? predicate : "(" + m_text + ") AND " + predicate;
		}

		public override string ToString() { return m_text; }
	}

	public abstract class SearchCondition
	{
		internal abstract string WhereSql { get; }
	}

	public class SearchByExpression : SearchCondition
	{
		private readonly Expression m_expression;
		public SearchByExpression(Expression expression) { m_expression = expression; }
		internal override string WhereSql { get { return m_expression.ToString(); } }
	}

	public class SearchByFreeSql : SearchCondition
	{
		private readonly string m_sql;
		public SearchByFreeSql(string whereSql) { m_sql = whereSql; }
		internal override string WhereSql { get { return m_sql; } }
	}

	public class SelectStatement
	{
		private string m_literalSql;
		private string m_columns;
		private string m_table;
		public SearchCondition SearchCondition;
		public OrderBys OrderBys;

		public SelectStatement() {}
		public SelectStatement(string sql) { m_literalSql = sql; }

		public void UseLiteralSQL(string sql) { m_literalSql = sql; }

		public void LoadColumnAndTableListsFromClassMap(ClassToDbMap map)
		{
			List<string> columns = new List<string>();
			foreach (MemberToColumnMap member in map.GetRootTableMemberMaps())
				columns.Add(member.ColumnName);
			m_columns = string.Join(", ", columns);
			m_table = map.RootTableName;
		}

		/// <summary>The SQL text; the columns and table of the given map unless loaded already.</summary>
		internal string ToSql(ClassToDbMap map)
		{
			if (m_literalSql != null)
				return m_literalSql;
			if (m_table == null)
				LoadColumnAndTableListsFromClassMap(map);
			string sql = "SELECT " + m_columns + " FROM " + m_table + Where(SearchCondition);
			return OrderBys == null ? sql : sql + " ORDER BY " + OrderBys;
		}

		internal static string Where(SearchCondition condition)
		{
			return condition == null || condition.WhereSql == "" ? "" : " WHERE " + condition.WhereSql;
		}
	}

	public class SelectCountStatement
	{
		internal readonly string Sql;

		public SelectCountStatement(string tableName, SearchCondition searchCondition)
		{
			Sql = "SELECT COUNT(*) FROM " + tableName + SelectStatement.Where(searchCondition);
		}
	}

	public sealed class SelectStatementBuilder
	{
		private SelectStatementBuilder() {}

		public static SelectStatement BuildStatement(Type type, Expression expression)
		{
			SelectStatement statement = new SelectStatement();
			statement.LoadColumnAndTableListsFromClassMap(ORMetadataServer.GetClassToDbMap(type));
			statement.SearchCondition = new SearchByExpression(expression);
			return statement;
		}

		public static SelectStatement BuildStatementWithNewBasicPredicate(Type type, string columnName, string comparisonOperator, string sqlValue)
		{
			Expression expression = new Expression();
			expression.AppendBasicPredicate(columnName, comparisonOperator, sqlValue);
			return BuildStatement(type, expression);
		}

		public static SelectStatement BuildStatementWithNewBasicPredicate(Type type, string columnName, ValueComparisonOperator comparisonOperator, string sqlValue)
		{
			return BuildStatementWithNewBasicPredicate(type, columnName, "=", sqlValue);
		}

		public static SelectStatement BuildStatementWithWhereSql(Type type, string whereSql)
		{
			SelectStatement statement = new SelectStatement();
			statement.LoadColumnAndTableListsFromClassMap(ORMetadataServer.GetClassToDbMap(type));
			statement.SearchCondition = new SearchByFreeSql(whereSql);
			return statement;
		}
	}

	public sealed class SqlBuilder
	{
		private SqlBuilder() {}

		public static string BuildSelectCountSql(ClassToDbMap map, SearchByFreeSql search)
		{
			return new SelectCountStatement(map.RootTableName, search).Sql;
		}
	}
}
