// Stand-in for the maker's GALREVAN.Metadata package, which no registry serves: a metadata filter
// and the SQL Server WHERE clause over an entity's metadata JSON (MetadataContentObjs) that it asks for.
using GALREVAN.Metadata.Models.Query;
using Microsoft.Data.SqlClient;

namespace GALREVAN.Metadata.Models.Query
{
    public class MetadataQuery
    {
        public string FieldName { get; set; }
        public string FieldValues { get; set; }
    }

    public interface IMetadataQueryModel
    {
        List<MetadataQuery> MetaDataQueries { get; }
    }
}


namespace GALREVAN.Metadata.Common.Extensions
{
    public static class MetadataQueryExtensions
    {
        // Each filter asks for a metadata value of that field name and value: the filters are joined with AND.
        public static string BuildMetadataQuery<T>(this IMetadataQueryModel queryModel, Dictionary<string, object> parameters)
        {
            var clauses = new List<string>();
            foreach (var query in queryModel.MetaDataQueries ?? new List<MetadataQuery>())
            {
                var index = parameters.Count;
                parameters[$"@MetaField{index}"] = query.FieldName;
                parameters[$"@MetaValue{index}"] = query.FieldValues;
                clauses.Add($"EXISTS (SELECT 1 FROM OPENJSON([MetadataContentObjs]) WITH (FieldName nvarchar(450) '$.FieldName', FieldValues nvarchar(max) '$.FieldValues') m " +
                            $"WHERE m.FieldName = @MetaField{index} AND m.FieldValues = @MetaValue{index})");
            }
            return string.Join(" AND ", clauses);
        }

        public static object[] ConvertToSqlParameters(this Dictionary<string, object> parameters)
        {
            return parameters.Select(p => (object)new SqlParameter(p.Key, p.Value ?? DBNull.Value)).ToArray();
        }
    }
}
