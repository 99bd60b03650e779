// Stand-in for EntityFramework6.Npgsql: type names and Npgsql parameter types for EDM and store types.
namespace Npgsql
{
    using System;
    using System.Data.Entity.Core.Metadata.Edm;
    using NpgsqlTypes;

    internal static class StoreTypeMapping
    {
        /// <summary>The store type name when the type is one of the manifest's, else null.</summary>
        private static string StoreName(TypeUsage type)
        {
            var t = type.EdmType as PrimitiveType;
            if (t != null && t.NamespaceName == NpgsqlProviderManifest.ProviderNamespace)
                return t.Name.ToLowerInvariant();
            return null;
        }

        internal static PrimitiveTypeKind Kind(TypeUsage type)
        {
            var t = type.EdmType as PrimitiveType;
            if (t == null)
                throw new NotSupportedException("Type '" + type.EdmType.Name + "' is not a primitive type.");
            return t.PrimitiveTypeKind;
        }

        internal static bool IsPrimitive(TypeUsage type)
        {
            return type.EdmType is PrimitiveType;
        }

        internal static NpgsqlDbType GetNpgsqlDbType(TypeUsage type)
        {
            switch (StoreName(type))
            {
                case "varchar": return NpgsqlDbType.Varchar;
                case "bpchar": return NpgsqlDbType.Char;
                case "text": return NpgsqlDbType.Text;
                case "date": return NpgsqlDbType.Date;
                case "timestamptz": return NpgsqlDbType.TimestampTz;
                case "interval": return NpgsqlDbType.Interval;
            }
            switch (Kind(type))
            {
                case PrimitiveTypeKind.Binary: return NpgsqlDbType.Bytea;
                case PrimitiveTypeKind.Boolean: return NpgsqlDbType.Boolean;
                case PrimitiveTypeKind.Byte:
                case PrimitiveTypeKind.SByte:
                case PrimitiveTypeKind.Int16: return NpgsqlDbType.Smallint;
                case PrimitiveTypeKind.Int32: return NpgsqlDbType.Integer;
                case PrimitiveTypeKind.Int64: return NpgsqlDbType.Bigint;
                case PrimitiveTypeKind.Single: return NpgsqlDbType.Real;
                case PrimitiveTypeKind.Double: return NpgsqlDbType.Double;
                case PrimitiveTypeKind.Decimal: return NpgsqlDbType.Numeric;
                case PrimitiveTypeKind.DateTime: return NpgsqlDbType.Timestamp;
                case PrimitiveTypeKind.DateTimeOffset: return NpgsqlDbType.TimestampTz;
                case PrimitiveTypeKind.Time: return NpgsqlDbType.Time;
                case PrimitiveTypeKind.Guid: return NpgsqlDbType.Uuid;
                case PrimitiveTypeKind.String: return NpgsqlDbType.Text;
                default:
                    throw new NotSupportedException("No PostgreSQL parameter type for " + type.EdmType.Name + ".");
            }
        }

        /// <summary>PostgreSQL type name to CAST to (no length or precision: values keep theirs).</summary>
        internal static string GetCastTypeName(TypeUsage type)
        {
            var store = StoreName(type);
            if (store != null)
            {
                switch (store)
                {
                    case "varchar":
                    case "bpchar":
                        return "text";
                    default:
                        return store;
                }
            }
            switch (Kind(type))
            {
                case PrimitiveTypeKind.Binary: return "bytea";
                case PrimitiveTypeKind.Boolean: return "bool";
                case PrimitiveTypeKind.Byte:
                case PrimitiveTypeKind.SByte:
                case PrimitiveTypeKind.Int16: return "int2";
                case PrimitiveTypeKind.Int32: return "int4";
                case PrimitiveTypeKind.Int64: return "int8";
                case PrimitiveTypeKind.Single: return "float4";
                case PrimitiveTypeKind.Double: return "float8";
                case PrimitiveTypeKind.Decimal: return "numeric";
                case PrimitiveTypeKind.DateTime: return "timestamp";
                case PrimitiveTypeKind.DateTimeOffset: return "timestamptz";
                case PrimitiveTypeKind.Time: return "time";
                case PrimitiveTypeKind.Guid: return "uuid";
                case PrimitiveTypeKind.String: return "text";
                default:
                    throw new NotSupportedException("No PostgreSQL type for " + type.EdmType.Name + ".");
            }
        }
    }
}
