/*
 * Empties the responses of each operation whose action display name starts with a fixed prefix,
 * while the operation itself stays documented.
 */
using Microsoft.OpenApi;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace Talrenia.AspNetCore.Swagger
{
    public class ExcludeTelerikFromSwaggerOperationFilter : IOperationFilter
    {
        public void Apply(OpenApiOperation operation, OperationFilterContext context)
        {
            if ((context.ApiDescription.ActionDescriptor.DisplayName ?? "").StartsWith("Telerik"))
            {
                operation.Responses.Clear();
            }
        }
    }
}
