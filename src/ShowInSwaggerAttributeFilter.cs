/*
 * Removes every path whose route template contains "ReportDesignerControllerBase", which drops all
 * operations on those routes from the document.
 */
using Microsoft.OpenApi;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace Talrenia.AspNetCore.Swagger
{
    public class ShowInSwaggerAttributeFilter : IDocumentFilter
    {
        public void Apply(OpenApiDocument swaggerDoc, DocumentFilterContext context)
        {
            foreach (var path in swaggerDoc.Paths.Keys)
            {
                // The substring match is case-sensitive.
                if (path.Contains("ReportDesignerControllerBase"))
                {
                    swaggerDoc.Paths.Remove(path);
                }
            }
        }
    }
}
