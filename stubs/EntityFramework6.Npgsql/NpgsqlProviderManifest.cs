// Stand-in for EntityFramework6.Npgsql: provider manifest (PostgreSQL store types and their EDM mapping).
namespace Npgsql
{
    using System;
    using System.Data.Entity.Core;
    using System.Data.Entity.Core.Common;
    using System.Data.Entity.Core.Metadata.Edm;
    using System.IO;
    using System.Text;
    using System.Xml;

    /// <summary>
    /// Store types of PostgreSQL that a model may name in its SSDL, with the facets each accepts, and the
    /// mapping between them and the EDM primitive types.
    /// </summary>
    internal sealed class NpgsqlProviderManifest : DbXmlEnabledProviderManifest
    {
        internal const string ProviderNamespace = "Npgsql";

        /// <summary>
        /// This stub lists fewer store types than the real EntityFramework6.Npgsql manifest, which
        /// also covers types such as timetz; a store type missing from this list makes GetEdmType
        /// throw here.
        /// </summary>
        private const string ManifestXml =
@"<ProviderManifest Namespace=""Npgsql"" xmlns=""http://schemas.microsoft.com/ado/2006/04/edm/providermanifest"">
  <Types>
    <Type Name=""int2"" PrimitiveTypeKind=""Int16"" />
    <Type Name=""int4"" PrimitiveTypeKind=""Int32"" />
    <Type Name=""int8"" PrimitiveTypeKind=""Int64"" />
    <Type Name=""bool"" PrimitiveTypeKind=""Boolean"" />
    <Type Name=""float4"" PrimitiveTypeKind=""Single"" />
    <Type Name=""float8"" PrimitiveTypeKind=""Double"" />
    <Type Name=""numeric"" PrimitiveTypeKind=""Decimal"">
      <FacetDescriptions>
        <Precision Minimum=""1"" Maximum=""255"" DefaultValue=""28"" Constant=""false"" />
        <Scale Minimum=""0"" Maximum=""255"" DefaultValue=""0"" Constant=""false"" />
      </FacetDescriptions>
    </Type>
    <Type Name=""varchar"" PrimitiveTypeKind=""String"">
      <FacetDescriptions>
        <MaxLength Minimum=""1"" Maximum=""10485760"" DefaultValue=""10485760"" Constant=""false"" />
        <Unicode DefaultValue=""true"" Constant=""true"" />
        <FixedLength DefaultValue=""false"" Constant=""true"" />
      </FacetDescriptions>
    </Type>
    <Type Name=""bpchar"" PrimitiveTypeKind=""String"">
      <FacetDescriptions>
        <MaxLength Minimum=""1"" Maximum=""10485760"" DefaultValue=""1"" Constant=""false"" />
        <Unicode DefaultValue=""true"" Constant=""true"" />
        <FixedLength DefaultValue=""true"" Constant=""true"" />
      </FacetDescriptions>
    </Type>
    <Type Name=""text"" PrimitiveTypeKind=""String"">
      <FacetDescriptions>
        <MaxLength Minimum=""1"" Maximum=""1073741823"" DefaultValue=""1073741823"" Constant=""false"" />
        <Unicode DefaultValue=""true"" Constant=""true"" />
        <FixedLength DefaultValue=""false"" Constant=""true"" />
      </FacetDescriptions>
    </Type>
    <Type Name=""timestamp"" PrimitiveTypeKind=""DateTime"">
      <FacetDescriptions>
        <Precision Minimum=""0"" Maximum=""6"" DefaultValue=""6"" Constant=""false"" />
      </FacetDescriptions>
    </Type>
    <Type Name=""timestamptz"" PrimitiveTypeKind=""DateTime"">
      <FacetDescriptions>
        <Precision Minimum=""0"" Maximum=""6"" DefaultValue=""6"" Constant=""false"" />
      </FacetDescriptions>
    </Type>
    <Type Name=""date"" PrimitiveTypeKind=""DateTime"">
      <FacetDescriptions>
        <Precision Minimum=""0"" Maximum=""0"" DefaultValue=""0"" Constant=""true"" />
      </FacetDescriptions>
    </Type>
    <Type Name=""time"" PrimitiveTypeKind=""Time"">
      <FacetDescriptions>
        <Precision Minimum=""0"" Maximum=""6"" DefaultValue=""6"" Constant=""false"" />
      </FacetDescriptions>
    </Type>
    <Type Name=""interval"" PrimitiveTypeKind=""Time"">
      <FacetDescriptions>
        <Precision Minimum=""0"" Maximum=""6"" DefaultValue=""6"" Constant=""false"" />
      </FacetDescriptions>
    </Type>
    <Type Name=""bytea"" PrimitiveTypeKind=""Binary"">
      <FacetDescriptions>
        <MaxLength Minimum=""1"" Maximum=""1073741823"" DefaultValue=""1073741823"" Constant=""false"" />
        <FixedLength DefaultValue=""false"" Constant=""true"" />
      </FacetDescriptions>
    </Type>
    <Type Name=""uuid"" PrimitiveTypeKind=""Guid"" />
  </Types>
  <Functions />
</ProviderManifest>";

        public NpgsqlProviderManifest(string manifestToken)
            : base(CreateReader())
        {
            Token = manifestToken;
        }

        public string Token { get; private set; }

        private static XmlReader CreateReader()
        {
            return XmlReader.Create(new StringReader(ManifestXml));
        }

        /// <summary>
        /// This stub throws for every information type; the real provider returns XML readers for
        /// its store schema definition and mapping.
        /// </summary>
        protected override XmlReader GetDbInformation(string informationType)
        {
            // The store schema description is only asked for by model-generation tools.
            throw new ProviderIncompatibleException("Npgsql stand-in: no " + informationType + " information.");
        }

        public override bool SupportsEscapingLikeArgument(out char escapeCharacter)
        {
            escapeCharacter = '\\';
            return true;
        }

        public override string EscapeLikeArgument(string argument)
        {
            var sb = new StringBuilder(argument.Length);
            foreach (var c in argument)
            {
                if (c == '\\' || c == '%' || c == '_')
                    sb.Append('\\');
                sb.Append(c);
            }
            return sb.ToString();
        }

        public override bool SupportsInExpression()
        {
            return true;
        }

        /// <summary>Store type to EDM type, carrying the facets over.</summary>
        public override TypeUsage GetEdmType(TypeUsage storeType)
        {
            if (storeType == null)
                throw new ArgumentNullException("storeType");
            var name = storeType.EdmType.Name.ToLowerInvariant();
            PrimitiveType storePrimitive;
            if (!StoreTypeNameToStorePrimitiveType.TryGetValue(name, out storePrimitive))
                throw new ArgumentException("The store type '" + name + "' is not supported by the Npgsql provider.");
            var edm = PrimitiveType.GetEdmPrimitiveType(storePrimitive.PrimitiveTypeKind);

            switch (name)
            {
                case "varchar":
                case "bpchar":
                case "text":
                    {
                        var fixedLength = name == "bpchar";
                        int maxLength;
                        if (TryGetIntFacet(storeType, DbProviderManifest.MaxLengthFacetName, out maxLength) && name != "text")
                            return TypeUsage.CreateStringTypeUsage(edm, true, fixedLength, maxLength);
                        return TypeUsage.CreateStringTypeUsage(edm, true, fixedLength);
                    }
                case "bytea":
                    return TypeUsage.CreateBinaryTypeUsage(edm, false);
                case "numeric":
                    {
                        byte precision, scale;
                        if (TryGetByteFacet(storeType, DbProviderManifest.PrecisionFacetName, out precision)
                            && TryGetByteFacet(storeType, DbProviderManifest.ScaleFacetName, out scale))
                            return TypeUsage.CreateDecimalTypeUsage(edm, precision, scale);
                        return TypeUsage.CreateDecimalTypeUsage(edm);
                    }
                case "timestamp":
                case "timestamptz":
                case "date":
                    {
                        byte precision;
                        if (TryGetByteFacet(storeType, DbProviderManifest.PrecisionFacetName, out precision))
                            return TypeUsage.CreateDateTimeTypeUsage(edm, precision);
                        return TypeUsage.CreateDateTimeTypeUsage(edm, null);
                    }
                case "time":
                case "interval":
                    {
                        byte precision;
                        if (TryGetByteFacet(storeType, DbProviderManifest.PrecisionFacetName, out precision))
                            return TypeUsage.CreateTimeTypeUsage(edm, precision);
                        return TypeUsage.CreateTimeTypeUsage(edm, null);
                    }
                default:
                    return TypeUsage.CreateDefaultTypeUsage(edm);
            }
        }

        /// <summary>EDM type to store type (used by code-first models and for conversions).</summary>
        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            if (edmType == null)
                throw new ArgumentNullException("edmType");
            var primitive = edmType.EdmType as PrimitiveType;
            if (primitive == null)
                throw new ArgumentException("The type '" + edmType.EdmType.Name + "' is not a primitive type.");

            switch (primitive.PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.Boolean:
                    return Store("bool");
                case PrimitiveTypeKind.Byte:
                case PrimitiveTypeKind.SByte:
                case PrimitiveTypeKind.Int16:
                    return Store("int2");
                case PrimitiveTypeKind.Int32:
                    return Store("int4");
                case PrimitiveTypeKind.Int64:
                    return Store("int8");
                case PrimitiveTypeKind.Single:
                    return Store("float4");
                case PrimitiveTypeKind.Double:
                    return Store("float8");
                case PrimitiveTypeKind.Guid:
                    return Store("uuid");
                case PrimitiveTypeKind.Binary:
                    return TypeUsage.CreateBinaryTypeUsage(StoreTypeNameToStorePrimitiveType["bytea"], false);
                case PrimitiveTypeKind.Decimal:
                    {
                        byte precision, scale;
                        if (TryGetByteFacet(edmType, DbProviderManifest.PrecisionFacetName, out precision)
                            && TryGetByteFacet(edmType, DbProviderManifest.ScaleFacetName, out scale))
                            return TypeUsage.CreateDecimalTypeUsage(StoreTypeNameToStorePrimitiveType["numeric"], precision, scale);
                        return TypeUsage.CreateDecimalTypeUsage(StoreTypeNameToStorePrimitiveType["numeric"]);
                    }
                case PrimitiveTypeKind.DateTime:
                    {
                        byte precision;
                        var t = StoreTypeNameToStorePrimitiveType["timestamp"];
                        return TryGetByteFacet(edmType, DbProviderManifest.PrecisionFacetName, out precision)
                            ? TypeUsage.CreateDateTimeTypeUsage(t, precision)
                            : TypeUsage.CreateDateTimeTypeUsage(t, null);
                    }
                case PrimitiveTypeKind.Time:
                    {
                        byte precision;
                        var t = StoreTypeNameToStorePrimitiveType["time"];
                        return TryGetByteFacet(edmType, DbProviderManifest.PrecisionFacetName, out precision)
                            ? TypeUsage.CreateTimeTypeUsage(t, precision)
                            : TypeUsage.CreateTimeTypeUsage(t, null);
                    }
                case PrimitiveTypeKind.String:
                    {
                        Facet f;
                        var fixedLength = edmType.Facets.TryGetValue(DbProviderManifest.FixedLengthFacetName, false, out f)
                                          && f.Value is bool && (bool)f.Value;
                        int maxLength;
                        var bounded = TryGetIntFacet(edmType, DbProviderManifest.MaxLengthFacetName, out maxLength);
                        if (fixedLength)
                            return TypeUsage.CreateStringTypeUsage(StoreTypeNameToStorePrimitiveType["bpchar"], true, true, bounded ? maxLength : 1);
                        if (bounded && maxLength <= 10485760)
                            return TypeUsage.CreateStringTypeUsage(StoreTypeNameToStorePrimitiveType["varchar"], true, false, maxLength);
                        return TypeUsage.CreateStringTypeUsage(StoreTypeNameToStorePrimitiveType["text"], true, false);
                    }
                default:
                    throw new NotSupportedException("The EDM type '" + primitive.Name + "' has no PostgreSQL store type in this provider.");
            }
        }

        private TypeUsage Store(string name)
        {
            return TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToStorePrimitiveType[name]);
        }

        private static bool TryGetIntFacet(TypeUsage type, string facetName, out int value)
        {
            value = 0;
            Facet f;
            if (!type.Facets.TryGetValue(facetName, false, out f) || f.IsUnbounded || f.Value == null)
                return false;
            try
            {
                value = Convert.ToInt32(f.Value);
                return true;
            }
            catch
            {
                return false;
            }
        }

        private static bool TryGetByteFacet(TypeUsage type, string facetName, out byte value)
        {
            value = 0;
            int i;
            if (!TryGetIntFacet(type, facetName, out i) || i < 0 || i > 255)
                return false;
            value = (byte)i;
            return true;
        }
    }
}
