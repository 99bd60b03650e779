// Stand-in for EntityFramework6.Npgsql: PostgreSQL INSERT/UPDATE/DELETE for EF6 modification command trees.
namespace Npgsql
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Core.Common.CommandTrees;
    using System.Data.Entity.Core.Metadata.Edm;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Inserts, updates and deletes from SaveChanges. Every value goes as a parameter typed by its column;
    /// values the store generates (identity keys) come back through RETURNING, named as their columns,
    /// which is how EF reads them.
    /// </summary>
    internal sealed class DmlGenerator
    {
        private const string TargetAlias = "t";
        private readonly List<NpgsqlParameter> _parameters;

        internal DmlGenerator(List<NpgsqlParameter> parameters)
        {
            _parameters = parameters;
        }

        internal string Generate(DbModificationCommandTree tree)
        {
            var insert = tree as DbInsertCommandTree;
            if (insert != null)
                return Insert(insert);
            var update = tree as DbUpdateCommandTree;
            if (update != null)
                return Update(update);
            var delete = tree as DbDeleteCommandTree;
            if (delete != null)
                return Delete(delete);
            throw new NotSupportedException("Npgsql provider: " + tree.GetType().Name + " is not supported.");
        }

        private static EntitySetBase TargetSet(DbModificationCommandTree tree)
        {
            var scan = tree.Target.Expression as DbScanExpression;
            if (scan == null)
                throw new NotSupportedException("Npgsql provider: modification target must be a table.");
            return scan.Target;
        }

        private static string TableName(EntitySetBase set)
        {
            var table = string.IsNullOrEmpty(set.Table) ? set.Name : set.Table;
            return (string.IsNullOrEmpty(set.Schema) ? "" : SqlGenerator.QuoteIdentifier(set.Schema) + ".") + SqlGenerator.QuoteIdentifier(table);
        }

        private SqlGenerator NewGenerator(DbModificationCommandTree tree)
        {
            var gen = new SqlGenerator(_parameters, true);
            gen.BindTable(tree.Target.VariableName, TargetAlias, TargetSet(tree));
            return gen;
        }

        private static string ColumnOf(DbExpression property)
        {
            var p = property as DbPropertyExpression;
            if (p == null)
                throw new NotSupportedException("Npgsql provider: set clause target must be a column.");
            return SqlGenerator.QuoteIdentifier(p.Property.Name);
        }

        /// <summary>A set clause's value: a parameter typed by the column, or NULL.</summary>
        private string ValueOf(SqlGenerator gen, DbSetClause clause)
        {
            var constant = clause.Value as DbConstantExpression;
            if (constant != null)
                return gen.AddParameter(constant.Value, clause.Property.ResultType);
            if (clause.Value.ExpressionKind == DbExpressionKind.Null)
                return "NULL";
            return gen.Scalar(clause.Value);
        }

        private static string Returning(SqlGenerator gen, DbExpression returning)
        {
            if (returning == null)
                return "";
            var ni = returning as DbNewInstanceExpression;
            if (ni == null)
                throw new NotSupportedException("Npgsql provider: unexpected RETURNING expression.");
            var props = ((RowType)ni.ResultType.EdmType).Properties;
            var items = new List<string>();
            for (var i = 0; i < props.Count; i++)
                items.Add(gen.Scalar(ni.Arguments[i]) + " AS " + SqlGenerator.QuoteIdentifier(props[i].Name));
            return " RETURNING " + string.Join(", ", items);
        }

        private string Insert(DbInsertCommandTree tree)
        {
            var gen = NewGenerator(tree);
            var sb = new StringBuilder("INSERT INTO ");
            sb.Append(TableName(TargetSet(tree))).Append(" AS ").Append(SqlGenerator.QuoteIdentifier(TargetAlias));
            var clauses = tree.SetClauses.Cast<DbSetClause>().ToList();
            if (clauses.Count == 0)
            {
                sb.Append(" DEFAULT VALUES");
            }
            else
            {
                sb.Append(" (").Append(string.Join(", ", clauses.Select(c => ColumnOf(c.Property)))).Append(")");
                sb.Append(" VALUES (").Append(string.Join(", ", clauses.Select(c => ValueOf(gen, c)))).Append(")");
            }
            sb.Append(Returning(gen, tree.Returning));
            return sb.ToString();
        }

        private string Update(DbUpdateCommandTree tree)
        {
            var gen = NewGenerator(tree);
            var set = TargetSet(tree);
            var sb = new StringBuilder("UPDATE ");
            sb.Append(TableName(set)).Append(" AS ").Append(SqlGenerator.QuoteIdentifier(TargetAlias)).Append(" SET ");
            var clauses = tree.SetClauses.Cast<DbSetClause>().ToList();
            if (clauses.Count == 0)
            {
                // Nothing to change, but EF still needs the row counted (and any RETURNING read): a column
                // is set to itself, a non-key one where there is one.
                var entity = (EntityType)set.ElementType;
                var column = entity.Properties.FirstOrDefault(p => !entity.KeyMembers.Contains(p)) ?? entity.Properties.First();
                var q = SqlGenerator.QuoteIdentifier(column.Name);
                sb.Append(q).Append(" = ").Append(SqlGenerator.QuoteIdentifier(TargetAlias)).Append('.').Append(q);
            }
            else
            {
                sb.Append(string.Join(", ", clauses.Select(c => ColumnOf(c.Property) + " = " + ValueOf(gen, c))));
            }
            if (tree.Predicate != null)
                sb.Append(" WHERE ").Append(gen.Scalar(tree.Predicate));
            sb.Append(Returning(gen, tree.Returning));
            return sb.ToString();
        }

        private string Delete(DbDeleteCommandTree tree)
        {
            var gen = NewGenerator(tree);
            var sb = new StringBuilder("DELETE FROM ");
            sb.Append(TableName(TargetSet(tree))).Append(" AS ").Append(SqlGenerator.QuoteIdentifier(TargetAlias));
            if (tree.Predicate != null)
                sb.Append(" WHERE ").Append(gen.Scalar(tree.Predicate));
            return sb.ToString();
        }
    }
}
