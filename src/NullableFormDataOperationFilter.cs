/*
 * Marks properties of multipart form bodies as nullable in the generated document. For each action
 * parameter bound with [FromForm], it reflects over the parameter type's public instance
 * properties. It treats a property as nullable when it is a Nullable<T> or a reference type whose
 * write state is not NotNull. For each such property it adds the Null flag to the matching
 * property of the multipart/form-data schema. Operations without that body or without such
 * parameters are left unchanged.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.OpenApi;
using Swashbuckle.AspNetCore.SwaggerGen;
using System.Reflection;

namespace Talrenia.AspNetCore.Swagger
{
    public class NullableFormDataOperationFilter : IOperationFilter
    {
        /// <summary>
        /// One context is kept per filter instance and reused for every property it inspects.
        /// </summary>
        private readonly NullabilityInfoContext _nullabilityContext = new();

        public void Apply(OpenApiOperation operation, OperationFilterContext context)
        {
            if (operation.RequestBody?.Content == null)
                return;

            if (!operation.RequestBody.Content.TryGetValue("multipart/form-data", out var mediaType))
                return;

            // Get all parameters with [FromForm] attribute
            var fromFormParameters = context.MethodInfo.GetParameters()
                .Where(p => p.GetCustomAttribute<FromFormAttribute>() is not null)
                .ToList();

            if (!fromFormParameters.Any())
                return;

            var schemaProperties = mediaType.Schema?.Properties;
            if (schemaProperties == null)
                return;

            // For each [FromForm] parameter, analyze its properties
            foreach (var parameter in fromFormParameters)
            {
                var properties = parameter.ParameterType.GetProperties(BindingFlags.Public | BindingFlags.Instance);

                foreach (var propInfo in properties)
                {
                    // Check if property is nullable
                    bool isNullableValueType = Nullable.GetUnderlyingType(propInfo.PropertyType) != null;
                    bool isNullableReferenceType = false;

                    // Plain value types can never hold null, so only reference types need the
                    // annotation check; an unannotated reference type reports Unknown rather than
                    // NotNull and so counts as nullable.
                    if (!isNullableValueType && !propInfo.PropertyType.IsValueType)
                    {
                        var nullabilityInfo = _nullabilityContext.Create(propInfo);
                        isNullableReferenceType = nullabilityInfo.WriteState != NullabilityState.NotNull;
                    }

                    // Find the corresponding property in Swagger schema
                    if ((isNullableValueType || isNullableReferenceType) &&
                        schemaProperties.TryGetValue(propInfo.Name, out var schemaProperty))
                    {
                        // Only a concrete schema has a settable Type; a reference schema is left
                        // as it is. For a string? property, a Type of String becomes String|Null.
                        if (schemaProperty is OpenApiSchema openApiProp)
                        {
                            // Add nullable type
                            openApiProp.Type |= JsonSchemaType.Null;
                        }
                    }
                }
            }
        }
    }
}
