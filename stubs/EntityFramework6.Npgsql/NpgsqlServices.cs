// Stand-in for EntityFramework6.Npgsql: the EF6 provider services (invariant name "Npgsql") over Npgsql 4.1.
namespace Npgsql
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Data.Entity.Core.Common;
    using System.Data.Entity.Core.Common.CommandTrees;
    using System.Data.Entity.Core.Metadata.Edm;
    using System.Data.Entity.Infrastructure;
    using System.Data.Entity.Infrastructure.DependencyResolution;
    using NpgsqlTypes;

    /// <summary>
    /// EF6 provider for PostgreSQL. EF finds it through the static <see cref="Instance"/> when the config names
    /// <c>Npgsql.NpgsqlServices, EntityFramework6.Npgsql</c> for the invariant name "Npgsql".
    /// </summary>
    public sealed class NpgsqlServices : DbProviderServices
    {
        public const string ProviderInvariantName = "Npgsql";

        private static readonly NpgsqlServices _instance = new NpgsqlServices();

        public static NpgsqlServices Instance
        {
            get { return _instance; }
        }

        private NpgsqlServices()
        {
            // Lets EF find the ADO.NET factory and its invariant name even where no
            // <system.data><DbProviderFactories> entry registers Npgsql.
            AddDependencyResolver(new SingletonDependencyResolver<DbProviderFactory>(NpgsqlFactory.Instance, ProviderInvariantName));
            AddDependencyResolver(new SingletonDependencyResolver<IProviderInvariantName>(new InvariantName(), NpgsqlFactory.Instance));
        }

        private sealed class InvariantName : IProviderInvariantName
        {
            public string Name
            {
                get { return ProviderInvariantName; }
            }
        }

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            return "15";
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            // Every token is taken: the SQL written here targets PostgreSQL 13 and later.
            return new NpgsqlProviderManifest(manifestToken ?? "15");
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            return CreateCommandDefinition(CreateCommand(commandTree));
        }

        internal static NpgsqlCommand CreateCommand(DbCommandTree commandTree)
        {
            if (commandTree == null)
                throw new ArgumentNullException("commandTree");

            var command = new NpgsqlCommand();
            var generated = new List<NpgsqlParameter>();
            string text;

            var query = commandTree as DbQueryCommandTree;
            var function = commandTree as DbFunctionCommandTree;
            if (query != null)
            {
                text = new SqlGenerator(generated, false).GenerateQuery(query);
            }
            else if (function != null)
            {
                text = GenerateFunctionCall(function);
            }
            else if (commandTree is DbModificationCommandTree)
            {
                text = new DmlGenerator(generated).Generate((DbModificationCommandTree)commandTree);
            }
            else
            {
                throw new NotSupportedException("Command tree type " + commandTree.GetType().Name + " is not supported.");
            }

            command.CommandText = text;
            command.CommandType = CommandType.Text;

            // Parameters declared by the tree get their values from EF at execution time.
            foreach (var p in commandTree.Parameters)
            {
                var parameter = new NpgsqlParameter();
                parameter.ParameterName = p.Key;
                parameter.NpgsqlDbType = StoreTypeMapping.GetNpgsqlDbType(p.Value);
                parameter.Direction = ParameterDirection.Input;
                parameter.IsNullable = true;
                command.Parameters.Add(parameter);
            }
            // Parameters made here from constants of the tree carry their values already.
            foreach (var p in generated)
                command.Parameters.Add(p);

            return command;
        }

        /// <summary>
        /// A store function called as a command (a function import without results, e.g. P_MANUT): the
        /// PostgreSQL function is run with SELECT.
        /// </summary>
        private static string GenerateFunctionCall(DbFunctionCommandTree tree)
        {
            var fn = tree.EdmFunction;
            if (!string.IsNullOrEmpty(fn.CommandTextAttribute))
                return fn.CommandTextAttribute;

            var name = string.IsNullOrEmpty(fn.StoreFunctionNameAttribute) ? fn.Name : fn.StoreFunctionNameAttribute;
            var sb = new System.Text.StringBuilder("SELECT ");
            if (!string.IsNullOrEmpty(fn.Schema))
                sb.Append(SqlGenerator.QuoteIdentifier(fn.Schema)).Append('.');
            sb.Append(SqlGenerator.QuoteIdentifier(name)).Append('(');
            var first = true;
            foreach (var p in tree.Parameters)
            {
                if (!first)
                    sb.Append(", ");
                first = false;
                sb.Append('@').Append(p.Key);
            }
            sb.Append(')');
            return sb.ToString();
        }
    }
}
