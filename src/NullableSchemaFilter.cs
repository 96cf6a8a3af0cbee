/*
 * Sets defaults on schemas generated for class properties: false for bool, zero for int, long,
 * float and double, and an empty string for strings whose annotation forbids null. Schemas without
 * a PropertyInfo, such as parameters or whole types, get nothing, and neither do reference
 * schemas. Since int? is not typeof(int), nullable value types also receive no default.
 */
using Microsoft.OpenApi;
using Swashbuckle.AspNetCore.SwaggerGen;
using System.Reflection;
using System.Text.Json.Nodes;

namespace Talrenia.AspNetCore.Swagger
{
    public class NullableSchemaFilter : ISchemaFilter
    {
        private NullabilityInfoContext _nullabilityContext = new NullabilityInfoContext();

        public void Apply(IOpenApiSchema schema, SchemaFilterContext context)
        {
            // For a property schema this is the property's own type, which the comparisons below
            // test.
            var type = context.Type;

            // Cast to OpenApiSchema to access Default property
            if (schema is not OpenApiSchema openApiSchema)
                return;

            // Only apply logic to properties that have a MemberInfo
            if (context.MemberInfo is PropertyInfo propertyInfo)
            {
                // Check nullability state of the property
                var nullabilityInfo = _nullabilityContext.Create(propertyInfo);

                if (type == typeof(bool))
                {
                    openApiSchema.Default = JsonValue.Create(false);
                }
                else if (type == typeof(int))
                {
                    openApiSchema.Default = JsonValue.Create(0);
                }
                else if (type == typeof(long))
                {
                    openApiSchema.Default = JsonValue.Create(0L);
                }
                else if (type == typeof(float))
                {
                    openApiSchema.Default = JsonValue.Create(0f);
                }
                else if (type == typeof(double))
                {
                    openApiSchema.Default = JsonValue.Create(0d);
                }
                else if (type == typeof(string) && nullabilityInfo.WriteState == NullabilityState.NotNull)
                {
                    // Add default empty string only for non-nullable strings
                    openApiSchema.Default = JsonValue.Create(string.Empty);
                }
            }
        }
    }
}
