// Stand-in for EntityFramework6.Npgsql: PostgreSQL SQL for EF6 query command trees.
namespace Npgsql
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Core.Common.CommandTrees;
    using System.Data.Entity.Core.Metadata.Edm;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using NpgsqlTypes;

    /// <summary>
    /// Writes a command tree as PostgreSQL. Every relational node becomes its own
    /// <c>SELECT ... FROM (...) AS "tN"</c> with an explicit column list, so nested rows (joins, applies,
    /// projections into rows) are flattened into uniquely named columns and rebuilt by name when a later node
    /// refers to them. Ordering made by a sort is carried upward in hidden columns and written again by each node
    /// that keeps the order, so it survives being wrapped.
    /// </summary>
    internal sealed class SqlGenerator
    {
        // ---- shapes: how a node's element type lies in its output columns ----
        private abstract class Shape
        {
        }

        private sealed class Leaf : Shape
        {
            public string Column;
        }

        private sealed class Record : Shape
        {
            public readonly List<KeyValuePair<string, Shape>> Members = new List<KeyValuePair<string, Shape>>();
        }

        // ---- values: what a scalar expression evaluates to while writing ----
        private abstract class Value
        {
        }

        private sealed class Sql : Value
        {
            public Sql(string text)
            {
                Text = text;
            }

            public readonly string Text;
        }

        private sealed class RecordValue : Value
        {
            public readonly List<KeyValuePair<string, Value>> Members = new List<KeyValuePair<string, Value>>();

            public Value Get(string name)
            {
                foreach (var m in Members)
                    if (m.Key == name)
                        return m.Value;
                throw new InvalidOperationException("Npgsql provider: no member '" + name + "' in row.");
            }
        }

        private struct OrderColumn
        {
            public string Column;
            public bool Descending;
        }

        /// <summary>A relational node written as SQL.</summary>
        private sealed class Rel
        {
            public string Text;
            public bool IsTable;
            public Shape Shape;
            /// <summary>The SELECT list is exactly the shape's leaves in order.</summary>
            public bool ExactColumns;
            /// <summary>The text ends with ORDER BY/OFFSET and has no LIMIT yet.</summary>
            public bool LimitAppendable;
            public List<OrderColumn> Order = new List<OrderColumn>();
        }

        private sealed class Scope
        {
            public string Name;
            public string Alias;
            public Shape Shape;
            public Scope Parent;
        }

        private readonly List<NpgsqlParameter> _generated;
        private readonly bool _constantsAsParameters;
        private Scope _scope;
        private int _aliasCount;
        private int _hiddenCount;

        internal SqlGenerator(List<NpgsqlParameter> generatedParameters, bool constantsAsParameters)
        {
            _generated = generatedParameters;
            _constantsAsParameters = constantsAsParameters;
        }

        internal static string QuoteIdentifier(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        private static string Q(string name)
        {
            return QuoteIdentifier(name);
        }

        // ================= entry points =================

        internal string GenerateQuery(DbQueryCommandTree tree)
        {
            var rel = VisitRel(tree.Query);
            if (rel.ExactColumns && rel.Order.Count == 0)
                return rel.Text;

            var a = NewAlias();
            var items = new List<string>();
            foreach (var col in Leaves(rel.Shape))
                items.Add(Q(a) + "." + Q(col));
            return "SELECT " + string.Join(", ", items) + " FROM " + From(rel, a) + OrderBy(rel.Order, a);
        }

        /// <summary>Binds a variable to a table (alias) for DML statements.</summary>
        internal void BindTable(string variableName, string alias, EntitySetBase set)
        {
            Push(variableName, alias, ShapeOfType(set.ElementType, null));
        }

        internal string Scalar(DbExpression e)
        {
            var v = Eval(e);
            var s = v as Sql;
            if (s == null)
                throw new NotSupportedException("Npgsql provider: a row value was used where a single value is needed.");
            return s.Text;
        }

        /// <summary>A parameter for a value, typed by the given type.</summary>
        internal string AddParameter(object value, TypeUsage type)
        {
            var name = "p" + _generated.Count.ToString(CultureInfo.InvariantCulture);
            var p = new NpgsqlParameter();
            p.ParameterName = name;
            p.NpgsqlDbType = StoreTypeMapping.GetNpgsqlDbType(type);
            p.Value = value ?? DBNull.Value;
            _generated.Add(p);
            return "@" + name;
        }

        // ================= helpers =================

        private string NewAlias()
        {
            return "t" + (_aliasCount++).ToString(CultureInfo.InvariantCulture);
        }

        private string NewHidden()
        {
            return "__h" + (_hiddenCount++).ToString(CultureInfo.InvariantCulture);
        }

        private void Push(string name, string alias, Shape shape)
        {
            _scope = new Scope { Name = name, Alias = alias, Shape = shape, Parent = _scope };
        }

        private static string From(Rel rel, string alias)
        {
            return rel.IsTable ? rel.Text + " AS " + Q(alias) : "(" + rel.Text + ") AS " + Q(alias);
        }

        private static string OrderBy(List<OrderColumn> order, string alias)
        {
            if (order.Count == 0)
                return "";
            var parts = order.Select(o => (alias == null ? "" : Q(alias) + ".") + Q(o.Column) + (o.Descending ? " DESC NULLS LAST" : " ASC NULLS FIRST"));
            return " ORDER BY " + string.Join(", ", parts);
        }

        private static IEnumerable<string> Leaves(Shape shape)
        {
            var leaf = shape as Leaf;
            if (leaf != null)
            {
                yield return leaf.Column;
                yield break;
            }
            foreach (var m in ((Record)shape).Members)
                foreach (var c in Leaves(m.Value))
                    yield return c;
        }

        private static Value ValueOf(string alias, Shape shape)
        {
            var leaf = shape as Leaf;
            if (leaf != null)
                return new Sql(Q(alias) + "." + Q(leaf.Column));
            var rv = new RecordValue();
            foreach (var m in ((Record)shape).Members)
                rv.Members.Add(new KeyValuePair<string, Value>(m.Key, ValueOf(alias, m.Value)));
            return rv;
        }

        private static IList<EdmProperty> PropertiesOf(EdmType type)
        {
            var entity = type as EntityType;
            if (entity != null)
                return entity.Properties;
            var row = type as RowType;
            if (row != null)
                return row.Properties;
            var complex = type as ComplexType;
            if (complex != null)
                return complex.Properties;
            return null;
        }

        private static TypeUsage ElementType(DbExpression relational)
        {
            return ((CollectionType)relational.ResultType.EdmType).TypeUsage;
        }

        /// <summary>Shape of a stored type: the columns are named as its properties (tables).</summary>
        private static Shape ShapeOfType(EdmType type, string leafName)
        {
            var props = PropertiesOf(type);
            if (props == null)
                return new Leaf { Column = leafName ?? "value" };
            var r = new Record();
            foreach (var p in props)
            {
                var inner = PropertiesOf(p.TypeUsage.EdmType) == null ? (Shape)new Leaf { Column = p.Name } : ShapeOfType(p.TypeUsage.EdmType, p.Name);
                r.Members.Add(new KeyValuePair<string, Shape>(p.Name, inner));
            }
            return r;
        }

        private static string UniqueName(string preferred, HashSet<string> used)
        {
            var name = string.IsNullOrEmpty(preferred) ? "C" : preferred;
            if (name.Length > 50)
                name = name.Substring(0, 50);
            if (name.StartsWith("__h", StringComparison.Ordinal))
                name = "C" + name;
            var candidate = name;
            var n = 1;
            while (!used.Add(candidate))
                candidate = name + "_" + (n++).ToString(CultureInfo.InvariantCulture);
            return candidate;
        }

        /// <summary>Writes a value into SELECT items under new unique names and returns where it lies.</summary>
        private static Shape Flatten(Value v, string preferredName, List<string> items, HashSet<string> used)
        {
            var s = v as Sql;
            if (s != null)
            {
                var name = UniqueName(preferredName, used);
                items.Add(s.Text + " AS " + Q(name));
                return new Leaf { Column = name };
            }
            var r = new Record();
            foreach (var m in ((RecordValue)v).Members)
                r.Members.Add(new KeyValuePair<string, Shape>(m.Key, Flatten(m.Value, m.Key, items, used)));
            return r;
        }

        /// <summary>Same as Flatten, but with the column names given by an existing shape (set operations).</summary>
        private static void FlattenAs(Value v, Shape names, List<string> items)
        {
            var s = v as Sql;
            if (s != null)
            {
                items.Add(s.Text + " AS " + Q(((Leaf)names).Column));
                return;
            }
            var rv = (RecordValue)v;
            var rec = (Record)names;
            for (var i = 0; i < rv.Members.Count; i++)
                FlattenAs(rv.Members[i].Value, rec.Members[i].Value, items);
        }

        private List<OrderColumn> PassOrder(Rel input, string alias, List<string> items, HashSet<string> used)
        {
            foreach (var o in input.Order)
            {
                used.Add(o.Column);
                items.Add(Q(alias) + "." + Q(o.Column) + " AS " + Q(o.Column));
            }
            return input.Order;
        }

        // ================= relational nodes =================

        private Rel VisitRel(DbExpression e)
        {
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.Scan:
                    return VisitScan((DbScanExpression)e);
                case DbExpressionKind.Filter:
                    return VisitFilter((DbFilterExpression)e);
                case DbExpressionKind.Project:
                    return VisitProject((DbProjectExpression)e);
                case DbExpressionKind.InnerJoin:
                case DbExpressionKind.LeftOuterJoin:
                case DbExpressionKind.FullOuterJoin:
                    return VisitJoin((DbJoinExpression)e);
                case DbExpressionKind.CrossJoin:
                    return VisitCrossJoin((DbCrossJoinExpression)e);
                case DbExpressionKind.CrossApply:
                case DbExpressionKind.OuterApply:
                    return VisitApply((DbApplyExpression)e);
                case DbExpressionKind.GroupBy:
                    return VisitGroupBy((DbGroupByExpression)e);
                case DbExpressionKind.Sort:
                    return VisitSort((DbSortExpression)e);
                case DbExpressionKind.Skip:
                    return VisitSkip((DbSkipExpression)e);
                case DbExpressionKind.Limit:
                    return VisitLimit((DbLimitExpression)e);
                case DbExpressionKind.Distinct:
                    return VisitDistinct((DbDistinctExpression)e);
                case DbExpressionKind.UnionAll:
                    return VisitSetOp((DbBinaryExpression)e, "UNION ALL");
                case DbExpressionKind.Intersect:
                    return VisitSetOp((DbBinaryExpression)e, "INTERSECT");
                case DbExpressionKind.Except:
                    return VisitSetOp((DbBinaryExpression)e, "EXCEPT");
                case DbExpressionKind.NewInstance:
                    return VisitNewCollection((DbNewInstanceExpression)e);
                case DbExpressionKind.Element:
                    // A one-row collection used as a relation (the single-row table of an apply).
                    return VisitRel(((DbElementExpression)e).Argument);
                default:
                    throw new NotSupportedException("Npgsql provider: relational expression '" + e.ExpressionKind + "' is not supported.");
            }
        }

        private Rel VisitScan(DbScanExpression e)
        {
            var set = e.Target;
            var rel = new Rel { Shape = ShapeOfType(set.ElementType, null) };
            var entitySet = set as EntitySet;
            if (entitySet != null && !string.IsNullOrEmpty(entitySet.DefiningQuery))
            {
                rel.Text = entitySet.DefiningQuery;
                return rel;
            }
            var table = set.Table;
            if (string.IsNullOrEmpty(table))
                table = set.Name;
            rel.Text = (string.IsNullOrEmpty(set.Schema) ? "" : Q(set.Schema) + ".") + Q(table);
            rel.IsTable = true;
            return rel;
        }

        private Rel VisitFilter(DbFilterExpression e)
        {
            var input = VisitRel(e.Input.Expression);
            var a = NewAlias();
            var saved = _scope;
            Push(e.Input.VariableName, a, input.Shape);
            var predicate = Scalar(e.Predicate);
            _scope = saved;
            return new Rel
            {
                Text = "SELECT " + Q(a) + ".* FROM " + From(input, a) + " WHERE " + predicate + OrderBy(input.Order, a),
                Shape = input.Shape,
                Order = input.Order,
                LimitAppendable = input.Order.Count > 0
            };
        }

        private Rel VisitProject(DbProjectExpression e)
        {
            var input = VisitRel(e.Input.Expression);
            var a = NewAlias();
            var saved = _scope;
            Push(e.Input.VariableName, a, input.Shape);
            var v = Eval(e.Projection);
            _scope = saved;

            var items = new List<string>();
            var used = new HashSet<string>();
            foreach (var o in input.Order)
                used.Add(o.Column);
            var shape = Flatten(v, "C1", items, used);
            var order = PassOrder(input, a, items, new HashSet<string>());
            if (items.Count == 0)
                items.Add("1 AS " + Q(NewHidden()));
            return new Rel
            {
                Text = "SELECT " + string.Join(", ", items) + " FROM " + From(input, a) + OrderBy(order, a),
                Shape = shape,
                Order = order,
                ExactColumns = order.Count == 0,
                LimitAppendable = order.Count > 0
            };
        }

        private Rel VisitJoin(DbJoinExpression e)
        {
            var left = VisitRel(e.Left.Expression);
            var right = VisitRel(e.Right.Expression);
            var la = NewAlias();
            var ra = NewAlias();
            var saved = _scope;
            Push(e.Left.VariableName, la, left.Shape);
            Push(e.Right.VariableName, ra, right.Shape);
            var condition = Scalar(e.JoinCondition);
            _scope = saved;

            string kind;
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.LeftOuterJoin:
                    kind = " LEFT JOIN ";
                    break;
                case DbExpressionKind.FullOuterJoin:
                    kind = " FULL JOIN ";
                    break;
                default:
                    kind = " INNER JOIN ";
                    break;
            }

            var items = new List<string>();
            var used = new HashSet<string>();
            var shape = new Record();
            shape.Members.Add(new KeyValuePair<string, Shape>(e.Left.VariableName, Flatten(ValueOf(la, left.Shape), null, items, used)));
            shape.Members.Add(new KeyValuePair<string, Shape>(e.Right.VariableName, Flatten(ValueOf(ra, right.Shape), null, items, used)));
            return new Rel
            {
                Text = "SELECT " + string.Join(", ", items) + " FROM " + From(left, la) + kind + From(right, ra) + " ON " + condition,
                Shape = shape,
                ExactColumns = true
            };
        }

        private Rel VisitCrossJoin(DbCrossJoinExpression e)
        {
            var items = new List<string>();
            var used = new HashSet<string>();
            var shape = new Record();
            var from = new StringBuilder();
            foreach (var input in e.Inputs)
            {
                var rel = VisitRel(input.Expression);
                var a = NewAlias();
                if (from.Length > 0)
                    from.Append(" CROSS JOIN ");
                from.Append(From(rel, a));
                shape.Members.Add(new KeyValuePair<string, Shape>(input.VariableName, Flatten(ValueOf(a, rel.Shape), null, items, used)));
            }
            return new Rel
            {
                Text = "SELECT " + string.Join(", ", items) + " FROM " + from,
                Shape = shape,
                ExactColumns = true
            };
        }

        private Rel VisitApply(DbApplyExpression e)
        {
            var left = VisitRel(e.Input.Expression);
            var la = NewAlias();
            var saved = _scope;
            Push(e.Input.VariableName, la, left.Shape);
            var right = VisitRel(e.Apply.Expression);
            _scope = saved;
            var ra = NewAlias();

            var lateral = right.IsTable ? "" : "LATERAL ";
            var join = e.ExpressionKind == DbExpressionKind.OuterApply
                ? " LEFT JOIN " + lateral + From(right, ra) + " ON TRUE"
                : " CROSS JOIN " + lateral + From(right, ra);

            var items = new List<string>();
            var used = new HashSet<string>();
            var shape = new Record();
            shape.Members.Add(new KeyValuePair<string, Shape>(e.Input.VariableName, Flatten(ValueOf(la, left.Shape), null, items, used)));
            shape.Members.Add(new KeyValuePair<string, Shape>(e.Apply.VariableName, Flatten(ValueOf(ra, right.Shape), null, items, used)));
            return new Rel
            {
                Text = "SELECT " + string.Join(", ", items) + " FROM " + From(left, la) + join,
                Shape = shape,
                ExactColumns = true
            };
        }

        private Rel VisitGroupBy(DbGroupByExpression e)
        {
            var input = VisitRel(e.Input.Expression);
            var rowProps = ((RowType)ElementType(e).EdmType).Properties;

            // Inner query: the input rows plus one hidden column for each key value.
            var a1 = NewAlias();
            var saved = _scope;
            Push(e.Input.VariableName, a1, input.Shape);
            var keyItems = new List<string>();
            var keyShapes = new List<Shape>();
            var keyUsed = new HashSet<string>();
            foreach (var key in e.Keys)
            {
                var kv = Eval(key);
                keyShapes.Add(FlattenHidden(kv, keyItems, keyUsed));
            }
            _scope = saved;
            var inner = "SELECT " + Q(a1) + ".*" + (keyItems.Count > 0 ? ", " + string.Join(", ", keyItems) : "") + " FROM " + From(input, a1);

            // Outer query: grouped by the hidden key columns; aggregates see the input rows.
            var a2 = NewAlias();
            Push(e.Input.GroupVariableName, a2, input.Shape);
            Push(e.Input.VariableName, a2, input.Shape);
            var items = new List<string>();
            var used = new HashSet<string>();
            var shape = new Record();
            var i = 0;
            var groupColumns = new List<string>();
            foreach (var ks in keyShapes)
            {
                foreach (var c in Leaves(ks))
                    groupColumns.Add(Q(a2) + "." + Q(c));
                var name = rowProps[i].Name;
                shape.Members.Add(new KeyValuePair<string, Shape>(name, Flatten(ValueOf(a2, ks), name, items, used)));
                i++;
            }
            foreach (var agg in e.Aggregates)
            {
                var name = rowProps[i].Name;
                shape.Members.Add(new KeyValuePair<string, Shape>(name, Flatten(new Sql(Aggregate(agg)), name, items, used)));
                i++;
            }
            _scope = saved;

            if (items.Count == 0)
                items.Add("1 AS " + Q(NewHidden()));
            return new Rel
            {
                Text = "SELECT " + string.Join(", ", items) + " FROM (" + inner + ") AS " + Q(a2)
                       + (groupColumns.Count > 0 ? " GROUP BY " + string.Join(", ", groupColumns) : ""),
                Shape = shape,
                ExactColumns = true
            };
        }

        private Shape FlattenHidden(Value v, List<string> items, HashSet<string> used)
        {
            var s = v as Sql;
            if (s != null)
            {
                var name = NewHidden();
                used.Add(name);
                items.Add(s.Text + " AS " + Q(name));
                return new Leaf { Column = name };
            }
            var r = new Record();
            foreach (var m in ((RecordValue)v).Members)
                r.Members.Add(new KeyValuePair<string, Shape>(m.Key, FlattenHidden(m.Value, items, used)));
            return r;
        }

        private string Aggregate(DbAggregate aggregate)
        {
            var fa = aggregate as DbFunctionAggregate;
            if (fa == null)
                throw new NotSupportedException("Npgsql provider: group aggregates (nested collections) are not supported.");
            var args = fa.Arguments.Select(Scalar).ToList();
            var distinct = fa.Distinct ? "DISTINCT " : "";
            var fn = fa.Function;
            string sql;
            if (fn.NamespaceName == "Edm")
            {
                string name;
                switch (fn.Name)
                {
                    case "Count":
                        name = "COUNT";
                        break;
                    case "Sum":
                        name = "SUM";
                        break;
                    case "Max":
                        name = "MAX";
                        break;
                    case "Min":
                        name = "MIN";
                        break;
                    // Only the Edm aggregates Count, Sum, Max and Min get a SQL name in this stub,
                    // and any other Edm aggregate, Avg included, throws NotSupportedException,
                    // unlike EntityFramework6.Npgsql, which also translates Avg.
                    default:
                        throw new NotSupportedException("Npgsql provider: aggregate Edm." + fn.Name + " is not supported.");
                }
                sql = name + "(" + distinct + (args.Count == 0 ? "*" : string.Join(", ", args)) + ")";
            }
            else
            {
                var name = string.IsNullOrEmpty(fn.StoreFunctionNameAttribute) ? fn.Name : fn.StoreFunctionNameAttribute;
                sql = name + "(" + distinct + string.Join(", ", args) + ")";
            }
            // PostgreSQL widens COUNT and SUM (bigint, numeric); EF reads the type it asked for.
            if (StoreTypeMapping.IsPrimitive(aggregate.ResultType))
                sql = "CAST(" + sql + " AS " + StoreTypeMapping.GetCastTypeName(aggregate.ResultType) + ")";
            return sql;
        }

        private List<OrderColumn> SortKeys(IList<DbSortClause> clauses, List<string> items)
        {
            var order = new List<OrderColumn>();
            foreach (var clause in clauses)
            {
                var name = NewHidden();
                items.Add(Scalar(clause.Expression) + " AS " + Q(name));
                order.Add(new OrderColumn { Column = name, Descending = !clause.Ascending });
            }
            return order;
        }

        private Rel VisitSort(DbSortExpression e)
        {
            var input = VisitRel(e.Input.Expression);
            var a = NewAlias();
            var saved = _scope;
            Push(e.Input.VariableName, a, input.Shape);
            var items = new List<string>();
            var order = SortKeys(e.SortOrder, items);
            _scope = saved;
            return new Rel
            {
                Text = "SELECT " + Q(a) + ".*, " + string.Join(", ", items) + " FROM " + From(input, a) + OrderBy(order, null),
                Shape = input.Shape,
                Order = order,
                LimitAppendable = true
            };
        }

        private Rel VisitSkip(DbSkipExpression e)
        {
            var input = VisitRel(e.Input.Expression);
            var a = NewAlias();
            var saved = _scope;
            Push(e.Input.VariableName, a, input.Shape);
            var items = new List<string>();
            var order = SortKeys(e.SortOrder, items);
            var count = Scalar(e.Count);
            _scope = saved;
            return new Rel
            {
                Text = "SELECT " + Q(a) + ".*, " + string.Join(", ", items) + " FROM " + From(input, a) + OrderBy(order, null) + " OFFSET " + count,
                Shape = input.Shape,
                Order = order,
                LimitAppendable = true
            };
        }

        private Rel VisitLimit(DbLimitExpression e)
        {
            var input = VisitRel(e.Argument);
            var count = Scalar(e.Limit);
            if (input.LimitAppendable && !e.WithTies)
            {
                return new Rel
                {
                    Text = input.Text + " LIMIT " + count,
                    Shape = input.Shape,
                    Order = input.Order,
                    ExactColumns = input.ExactColumns
                };
            }
            var a = NewAlias();
            var limit = e.WithTies && input.Order.Count > 0
                ? " FETCH FIRST (" + count + ") ROWS WITH TIES"
                : " LIMIT " + count;
            return new Rel
            {
                Text = "SELECT " + Q(a) + ".* FROM " + From(input, a) + OrderBy(input.Order, a) + limit,
                Shape = input.Shape,
                Order = input.Order
            };
        }

        private Rel VisitDistinct(DbDistinctExpression e)
        {
            var input = VisitRel(e.Argument);
            var a = NewAlias();
            var items = new List<string>();
            foreach (var c in Leaves(input.Shape))
                items.Add(Q(a) + "." + Q(c) + " AS " + Q(c));
            return new Rel
            {
                Text = "SELECT DISTINCT " + string.Join(", ", items) + " FROM " + From(input, a),
                Shape = input.Shape,
                ExactColumns = true
            };
        }

        private Rel VisitSetOp(DbBinaryExpression e, string op)
        {
            var left = VisitRel(e.Left);
            var right = VisitRel(e.Right);
            var la = NewAlias();
            var ra = NewAlias();
            var leftItems = new List<string>();
            var rightItems = new List<string>();
            FlattenAs(ValueOf(la, left.Shape), left.Shape, leftItems);
            FlattenAs(ValueOf(ra, right.Shape), left.Shape, rightItems);
            return new Rel
            {
                Text = "SELECT " + string.Join(", ", leftItems) + " FROM " + From(left, la) + " " + op +
                       " SELECT " + string.Join(", ", rightItems) + " FROM " + From(right, ra),
                Shape = left.Shape,
                ExactColumns = true
            };
        }

        private Rel VisitNewCollection(DbNewInstanceExpression e)
        {
            if (!(e.ResultType.EdmType is CollectionType))
                throw new NotSupportedException("Npgsql provider: a row was used where a collection is needed.");
            var elementType = ElementType(e);
            if (e.Arguments.Count == 0)
            {
                var items = new List<string>();
                var shape = Flatten(NullOf(elementType), "C1", items, new HashSet<string>());
                return new Rel { Text = "SELECT " + string.Join(", ", items) + " WHERE FALSE", Shape = shape, ExactColumns = true };
            }
            Shape first = null;
            var parts = new List<string>();
            foreach (var arg in e.Arguments)
            {
                var items = new List<string>();
                var v = Eval(arg);
                if (first == null)
                    first = Flatten(v, "C1", items, new HashSet<string>());
                else
                    FlattenAs(v, first, items);
                parts.Add("SELECT " + string.Join(", ", items));
            }
            return new Rel { Text = string.Join(" UNION ALL ", parts), Shape = first, ExactColumns = true };
        }

        // ================= scalar expressions =================

        private Value Eval(DbExpression e)
        {
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.Constant:
                    return new Sql(Constant((DbConstantExpression)e));
                case DbExpressionKind.Null:
                    return NullOf(e.ResultType);
                case DbExpressionKind.ParameterReference:
                    return new Sql("@" + ((DbParameterReferenceExpression)e).ParameterName);
                case DbExpressionKind.VariableReference:
                    {
                        var name = ((DbVariableReferenceExpression)e).VariableName;
                        for (var s = _scope; s != null; s = s.Parent)
                            if (s.Name == name)
                                return ValueOf(s.Alias, s.Shape);
                        throw new InvalidOperationException("Npgsql provider: unbound variable '" + name + "'.");
                    }
                case DbExpressionKind.Property:
                    {
                        var pe = (DbPropertyExpression)e;
                        var instance = Eval(pe.Instance) as RecordValue;
                        if (instance == null)
                            throw new NotSupportedException("Npgsql provider: property '" + pe.Property.Name + "' of a non-row value.");
                        return instance.Get(pe.Property.Name);
                    }
                case DbExpressionKind.Equals:
                    return Comparison((DbBinaryExpression)e, "=");
                case DbExpressionKind.NotEquals:
                    return Comparison((DbBinaryExpression)e, "<>");
                case DbExpressionKind.GreaterThan:
                    return Comparison((DbBinaryExpression)e, ">");
                case DbExpressionKind.GreaterThanOrEquals:
                    return Comparison((DbBinaryExpression)e, ">=");
                case DbExpressionKind.LessThan:
                    return Comparison((DbBinaryExpression)e, "<");
                case DbExpressionKind.LessThanOrEquals:
                    return Comparison((DbBinaryExpression)e, "<=");
                case DbExpressionKind.And:
                    return Comparison((DbBinaryExpression)e, "AND");
                case DbExpressionKind.Or:
                    return Comparison((DbBinaryExpression)e, "OR");
                case DbExpressionKind.Not:
                    return new Sql("(NOT " + Scalar(((DbNotExpression)e).Argument) + ")");
                case DbExpressionKind.IsNull:
                    return IsNull(Eval(((DbIsNullExpression)e).Argument));
                case DbExpressionKind.Plus:
                    return Arithmetic((DbArithmeticExpression)e, "+");
                case DbExpressionKind.Minus:
                    return Arithmetic((DbArithmeticExpression)e, "-");
                case DbExpressionKind.Multiply:
                    return Arithmetic((DbArithmeticExpression)e, "*");
                case DbExpressionKind.Divide:
                    return Arithmetic((DbArithmeticExpression)e, "/");
                case DbExpressionKind.Modulo:
                    return Arithmetic((DbArithmeticExpression)e, "%");
                case DbExpressionKind.UnaryMinus:
                    return new Sql("(-" + Scalar(((DbArithmeticExpression)e).Arguments[0]) + ")");
                case DbExpressionKind.Case:
                    return Case((DbCaseExpression)e);
                case DbExpressionKind.Cast:
                    {
                        var c = (DbCastExpression)e;
                        return new Sql("CAST(" + Scalar(c.Argument) + " AS " + StoreTypeMapping.GetCastTypeName(c.ResultType) + ")");
                    }
                case DbExpressionKind.Function:
                    return new Sql(Function((DbFunctionExpression)e));
                case DbExpressionKind.Like:
                    {
                        var like = (DbLikeExpression)e;
                        var sql = "(" + Scalar(like.Argument) + " LIKE " + Scalar(like.Pattern);
                        if (like.Escape.ExpressionKind != DbExpressionKind.Null)
                            sql += " ESCAPE " + Scalar(like.Escape);
                        return new Sql(sql + ")");
                    }
                case DbExpressionKind.IsEmpty:
                    return new Sql("(NOT EXISTS (" + SelectOne(((DbIsEmptyExpression)e).Argument) + "))");
                case DbExpressionKind.Element:
                    return Element((DbElementExpression)e);
                case DbExpressionKind.NewInstance:
                    {
                        var ni = (DbNewInstanceExpression)e;
                        var props = PropertiesOf(ni.ResultType.EdmType);
                        if (props == null)
                            throw new NotSupportedException("Npgsql provider: a collection was used where a single value is needed.");
                        var rv = new RecordValue();
                        for (var i = 0; i < props.Count; i++)
                            rv.Members.Add(new KeyValuePair<string, Value>(props[i].Name, Eval(ni.Arguments[i])));
                        return rv;
                    }
                case DbExpressionKind.In:
                    {
                        var inExpr = (DbInExpression)e;
                        if (inExpr.List.Count == 0)
                            return new Sql("FALSE");
                        return new Sql("(" + Scalar(inExpr.Item) + " IN (" + string.Join(", ", inExpr.List.Select(Scalar)) + "))");
                    }
                case DbExpressionKind.Any:
                case DbExpressionKind.All:
                    {
                        var q = (DbQuantifierExpression)e;
                        var rel = VisitRel(q.Input.Expression);
                        var a = NewAlias();
                        var saved = _scope;
                        Push(q.Input.VariableName, a, rel.Shape);
                        var predicate = Scalar(q.Predicate);
                        _scope = saved;
                        return e.ExpressionKind == DbExpressionKind.Any
                            ? new Sql("EXISTS (SELECT 1 FROM " + From(rel, a) + " WHERE " + predicate + ")")
                            : new Sql("(NOT EXISTS (SELECT 1 FROM " + From(rel, a) + " WHERE (" + predicate + ") IS NOT TRUE))");
                    }
                default:
                    throw new NotSupportedException("Npgsql provider: expression '" + e.ExpressionKind + "' is not supported.");
            }
        }

        private string SelectOne(DbExpression relational)
        {
            var rel = VisitRel(relational);
            return "SELECT 1 FROM " + From(rel, NewAlias());
        }

        private Value Element(DbElementExpression e)
        {
            var rel = VisitRel(e.Argument);
            var a = NewAlias();
            var leaves = Leaves(rel.Shape).ToList();
            Func<string, Value> single = c => new Sql("(SELECT " + Q(a) + "." + Q(c) + " FROM " + From(rel, a) + OrderBy(rel.Order, a) + " LIMIT 1)");
            if (rel.Shape is Leaf)
                return single(leaves[0]);
            var record = (Record)rel.Shape;
            if (leaves.Count == 1 && !(e.ResultType.EdmType is RowType))
                return single(leaves[0]);
            return MapShape(record, single);
        }

        private static Value MapShape(Shape shape, Func<string, Value> leaf)
        {
            var l = shape as Leaf;
            if (l != null)
                return leaf(l.Column);
            var rv = new RecordValue();
            foreach (var m in ((Record)shape).Members)
                rv.Members.Add(new KeyValuePair<string, Value>(m.Key, MapShape(m.Value, leaf)));
            return rv;
        }

        private Value NullOf(TypeUsage type)
        {
            var props = PropertiesOf(type.EdmType);
            if (props == null)
                return new Sql("CAST(NULL AS " + StoreTypeMapping.GetCastTypeName(type) + ")");
            var rv = new RecordValue();
            foreach (var p in props)
                rv.Members.Add(new KeyValuePair<string, Value>(p.Name, NullOf(p.TypeUsage)));
            return rv;
        }

        private static Value IsNull(Value v)
        {
            var s = v as Sql;
            if (s != null)
                return new Sql("(" + s.Text + " IS NULL)");
            var parts = ((RecordValue)v).Members.Select(m => ((Sql)IsNull(m.Value)).Text).ToList();
            return new Sql(parts.Count == 0 ? "FALSE" : "(" + string.Join(" AND ", parts) + ")");
        }

        private Value Comparison(DbBinaryExpression e, string op)
        {
            return new Sql("(" + Scalar(e.Left) + " " + op + " " + Scalar(e.Right) + ")");
        }

        private Value Arithmetic(DbArithmeticExpression e, string op)
        {
            return new Sql("(" + Scalar(e.Arguments[0]) + " " + op + " " + Scalar(e.Arguments[1]) + ")");
        }

        private Value Case(DbCaseExpression e)
        {
            var whens = e.When.Select(Scalar).ToList();
            var thens = e.Then.Select(Eval).ToList();
            var otherwise = Eval(e.Else);
            return CaseOf(whens, thens, otherwise);
        }

        private static Value CaseOf(List<string> whens, List<Value> thens, Value otherwise)
        {
            var s = otherwise as Sql;
            if (s != null)
            {
                var sb = new StringBuilder("(CASE");
                for (var i = 0; i < whens.Count; i++)
                    sb.Append(" WHEN ").Append(whens[i]).Append(" THEN ").Append(((Sql)thens[i]).Text);
                sb.Append(" ELSE ").Append(s.Text).Append(" END)");
                return new Sql(sb.ToString());
            }
            var rv = new RecordValue();
            foreach (var m in ((RecordValue)otherwise).Members)
                rv.Members.Add(new KeyValuePair<string, Value>(m.Key,
                    CaseOf(whens, thens.Select(t => ((RecordValue)t).Get(m.Key)).ToList(), m.Value)));
            return rv;
        }

        // ================= constants =================

        private string Constant(DbConstantExpression e)
        {
            var value = e.Value;
            var type = e.ResultType;
            if (type.EdmType is EnumType)
            {
                type = TypeUsage.CreateDefaultTypeUsage(((EnumType)type.EdmType).UnderlyingType);
                value = Convert.ChangeType(value, ((PrimitiveType)type.EdmType).ClrEquivalentType, CultureInfo.InvariantCulture);
            }
            if (_constantsAsParameters)
                return AddParameter(value, type);

            var inv = CultureInfo.InvariantCulture;
            if (value is int)
            {
                var i = (int)value;
                return i < 0 ? "(" + i.ToString(inv) + ")" : i.ToString(inv);
            }
            if (value is long)
                return "CAST(" + ((long)value).ToString(inv) + " AS int8)";
            if (value is short)
                return "CAST(" + ((short)value).ToString(inv) + " AS int2)";
            if (value is byte)
                return "CAST(" + ((byte)value).ToString(inv) + " AS int2)";
            if (value is sbyte)
                return "CAST(" + ((sbyte)value).ToString(inv) + " AS int2)";
            if (value is bool)
                return (bool)value ? "TRUE" : "FALSE";
            if (value is decimal)
                return "CAST(" + ((decimal)value).ToString(inv) + " AS numeric)";
            if (value is double)
            {
                var d = (double)value;
                if (!double.IsNaN(d) && !double.IsInfinity(d))
                    return "CAST(" + d.ToString("R", inv) + " AS float8)";
            }
            if (value is float)
            {
                var f = (float)value;
                if (!float.IsNaN(f) && !float.IsInfinity(f))
                    return "CAST(" + f.ToString("R", inv) + " AS float4)";
            }
            // Strings, dates, times, guids, binaries and the rest go as parameters.
            return AddParameter(value, type);
        }

        // ================= functions =================

        private string Function(DbFunctionExpression e)
        {
            var fn = e.Function;
            var args = e.Arguments.Select(Scalar).ToList();
            if (fn.NamespaceName == "Edm")
                return Canonical(fn.Name, args);

            var name = string.IsNullOrEmpty(fn.StoreFunctionNameAttribute) ? fn.Name : fn.StoreFunctionNameAttribute;
            if (fn.BuiltInAttribute)
            {
                if (fn.NiladicFunctionAttribute)
                    return name;
                return name + "(" + string.Join(", ", args) + ")";
            }
            var qualified = (string.IsNullOrEmpty(fn.Schema) ? "" : Q(fn.Schema) + ".") + Q(name);
            return qualified + "(" + string.Join(", ", args) + ")";
        }

        private static string DatePart(string part, string arg)
        {
            return "CAST(floor(date_part('" + part + "', " + arg + ")) AS int4)";
        }

        private string Canonical(string name, List<string> a)
        {
            switch (name)
            {
                // strings
                case "Concat":
                    return "(" + a[0] + " || " + a[1] + ")";
                case "IndexOf":
                    return "strpos(" + a[1] + ", " + a[0] + ")";
                case "Length":
                    return "char_length(" + a[0] + ")";
                case "Trim":
                    return "btrim(" + a[0] + ")";
                case "ToUpper":
                    return "upper(" + a[0] + ")";

                // dates
                case "Month":
                    return DatePart("month", a[0]);
                case "Day":
                    return DatePart("day", a[0]);

                // Only seven canonical functions are translated in this stub (Concat, IndexOf,
                // Length, Trim, ToUpper, Month and Day), and any other canonical function throws
                // NotSupportedException, unlike EntityFramework6.Npgsql, which also translates
                // others such as Substring, ToLower and Year.
                default:
                    throw new NotSupportedException("Npgsql provider: canonical function Edm." + name + " is not supported.");
            }
        }
    }
}
