/*
 * Fills in defaults on numeric schemas. A [DefaultValue] on the member, or on the parameter when
 * there is no member, wins and is copied according to its runtime type. Otherwise int, long,
 * float, double and decimal get zero. The type-only branch gives zero defaults to schemas of those
 * types even outside any property or parameter. Reference schemas are skipped because only a
 * concrete schema exposes a settable default.
 */
using Microsoft.OpenApi;
using Swashbuckle.AspNetCore.SwaggerGen;
using System.ComponentModel;
using System.Reflection;
using System.Text.Json.Nodes;

namespace Talrenia.AspNetCore.Swagger
{
    public class NumberDefaultValueSchemaFilter : ISchemaFilter
    {
        public void Apply(IOpenApiSchema schema, SchemaFilterContext context)
        {
            if (context.Type == null)
                return;

            // Cast to OpenApiSchema to access Default property
            if (schema is not OpenApiSchema openApiSchema)
                return;
            // Check if DefaultValue attribute exists
            if (context.MemberInfo != null)
            {
                var defaultAttr = context.MemberInfo.GetCustomAttribute<DefaultValueAttribute>();
                // A [DefaultValue(null)] falls through to the type-based zero rather than clearing
                // the default.
                if (defaultAttr != null && defaultAttr.Value != null)
                {
                    // Use attribute value as default
                    SetOpenApiDefaultValue(openApiSchema, defaultAttr.Value);
                    // Returning here keeps the zero below from overwriting the attribute's value.
                    return;
                }

                // If no attribute, set default based on type
                SetDefaultValueForNumberType(openApiSchema, context.Type);
            }
            // Also handle parameter context for primitive types
            else if (context.ParameterInfo != null)
            {
                var defaultAttr = context.ParameterInfo.GetCustomAttribute<DefaultValueAttribute>();
                if (defaultAttr != null && defaultAttr.Value != null)
                {
                    // Use attribute value as default
                    SetOpenApiDefaultValue(openApiSchema, defaultAttr.Value);
                    return;
                }

                // If no attribute, set default based on type
                SetDefaultValueForNumberType(openApiSchema, context.Type);
            }
            // Handle type-only context
            else
            {
                SetDefaultValueForNumberType(openApiSchema, context.Type);
            }
        }

        private void SetDefaultValueForNumberType(OpenApiSchema schema, Type type)
        {
            // Don't set defaults for nullable types
            if (Nullable.GetUnderlyingType(type) != null)
                return;

            if (type == typeof(int))
            {
                schema.Default = JsonValue.Create(0);
            }
            else if (type == typeof(long))
            {
                schema.Default = JsonValue.Create(0L);
            }
            else if (type == typeof(float))
            {
                schema.Default = JsonValue.Create(0f);
            }
            else if (type == typeof(double))
            {
                schema.Default = JsonValue.Create(0d);
            }
            else if (type == typeof(decimal))
            {
                // Decimal zero is written as a double node rather than a decimal one.
                schema.Default = JsonValue.Create(0.0d);
            }
        }

        /// <summary>
        /// Picks the JSON node by the value's runtime type, so [DefaultValue(5)] on a long property
        /// still yields an int node 5; other types such as short or an enum leave Default
        /// unchanged.
        /// </summary>
        private void SetOpenApiDefaultValue(OpenApiSchema schema, object value)
        {
            if (value is int intValue)
            {
                schema.Default = JsonValue.Create(intValue);
            }
            else if (value is long longValue)
            {
                schema.Default = JsonValue.Create(longValue);
            }
            else if (value is float floatValue)
            {
                schema.Default = JsonValue.Create(floatValue);
            }
            else if (value is double doubleValue)
            {
                schema.Default = JsonValue.Create(doubleValue);
            }
            else if (value is decimal decimalValue)
            {
                // Converting to double means a value like 0.1m becomes the nearest double, and
                // very large decimals lose precision.
                schema.Default = JsonValue.Create((double)decimalValue);
            }
            else if (value is bool boolValue)
            {
                schema.Default = JsonValue.Create(boolValue);
            }
            else if (value is string stringValue)
            {
                // A string value is copied as-is even when the schema is numeric.
                schema.Default = JsonValue.Create(stringValue);
            }
        }
    }
}
