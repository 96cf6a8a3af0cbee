/*
 * Removes properties from a model schema when the matching CLR property carries a JSON-ignore,
 * [ForeignKey] or [InverseProperty] attribute, so navigation and ignored members vanish from the
 * documented model.
 */
using Microsoft.OpenApi;
using Swashbuckle.AspNetCore.SwaggerGen;
using System.ComponentModel.DataAnnotations.Schema;
using System.Reflection;
using System.Text.Json.Serialization;

namespace Talrenia.AspNetCore.Swagger
{
    public class ForeignKeyExclusionSchemaFilter : ISchemaFilter
    {
        public void Apply(IOpenApiSchema schema, SchemaFilterContext context)
        {
            // Primitive, array and reference schemas have no properties to strip.
            if (schema.Properties is null || schema.Properties.Count == 0) return;

            foreach (var excludedProperty in context.Type.GetProperties().Where(prop => IsExcluded(prop)))
            {
                // Keys match CLR names case-insensitively, so a camel-cased "orderId" still
                // matches OrderId; SingleOrDefault throws if two keys differ only by case.
                var propertyKey = schema.Properties.Keys.SingleOrDefault(x => string.Equals(x, excludedProperty.Name, StringComparison.OrdinalIgnoreCase));
                if (propertyKey is not null)
                {
                    schema.Properties.Remove(propertyKey);
                }
            }
        }

        private bool IsExcluded(PropertyInfo propInfo) =>
            propInfo.GetCustomAttributes<JsonIgnoreAttribute>().Any() ||
            propInfo.GetCustomAttributes().Any(a => a.GetType().Name == "JsonIgnoreAttribute") ||
            propInfo.GetCustomAttributes<ForeignKeyAttribute>().Any() ||
            propInfo.GetCustomAttributes<InversePropertyAttribute>().Any();
    }
}
