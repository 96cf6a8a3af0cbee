/*
 * Builds the document as a user's app does, with only the filter under test registered (one test
 * adds the filter the example runs before it), and checks that filter's effect on it.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.OpenApi;
using Swashbuckle.AspNetCore.Swagger;
using Swashbuckle.AspNetCore.SwaggerGen;
using Xunit;

namespace Talrenia.AspNetCore.Swagger.Tests
{
    public class FilterTests
    {
        /// <summary>
        /// Builds a fresh app on each call so that only the filters in register run.
        /// AddApplicationPart adds this test assembly so its controllers are documented. "v1" is
        /// the document name Swashbuckle uses when none is declared.
        /// </summary>
        private static OpenApiDocument Generate(Action<SwaggerGenOptions> register)
        {
            var builder = WebApplication.CreateBuilder();
            builder.Services.AddControllers().AddApplicationPart(typeof(FilterTests).Assembly);
            builder.Services.AddSwaggerGen(register);
            return builder.Build().Services.GetRequiredService<ISwaggerProvider>().GetSwagger("v1");
        }

        /// <summary>
        /// Looks up a component schema by class name. Its property keys are camelCase as
        /// System.Text.Json names them, so "customer" is used and not "Customer".
        /// </summary>
        private static IDictionary<string, IOpenApiSchema> Model(OpenApiDocument document, string name) =>
            document.Components!.Schemas![name].Properties!;

        /// <summary>
        /// Reads the properties of the POST request body for one path and media type. Form bodies
        /// keep the C# property names, such as "Comment", unlike the camelCase model keys.
        /// </summary>
        private static IDictionary<string, IOpenApiSchema> Body(OpenApiDocument document, string path, string mediaType) =>
            document.Paths[path].Operations![HttpMethod.Post].RequestBody!.Content![mediaType].Schema!.Properties!;

        /// <summary>
        /// Renders the default as JSON text, so a string compares as "\"\"" and a number as "0". It
        /// returns null when there is no default.
        /// </summary>
        private static string? Default(IOpenApiSchema schema) => schema.Default?.ToJsonString();

        /// <summary>
        /// Checks the Null flag in the schema's Type flags. It throws if Type has no value.
        /// </summary>
        private static bool IsNullable(IOpenApiSchema schema) => schema.Type!.Value.HasFlag(JsonSchemaType.Null);

        [Fact]
        public void TelerikOperationsLoseTheirResponsesOthersKeepThem()
        {
            var document = Generate(c => c.OperationFilter<ExcludeTelerikFromSwaggerOperationFilter>());

            // Only the operation in the Telerik.Reporting controller is expected to lose its
            // responses.
            Assert.Empty(document.Paths["/telerik"].Operations![HttpMethod.Get].Responses!);
            Assert.NotEmpty(document.Paths["/not-telerik"].Operations![HttpMethod.Get].Responses!);
        }

        [Fact]
        public void ForeignKeyNavigationLeavesTheModel()
        {
            var document = Generate(c => c.SchemaFilter<ForeignKeyExclusionSchemaFilter>());

            // The filter drops the [ForeignKey] navigation property from the Invoice schema.
            Assert.DoesNotContain("customer", Model(document, "Invoice").Keys);
        }

        [Fact]
        public void InversePropertyAndNameMatchedJsonIgnoreLeaveTheModelForeignKeyIdStays()
        {
            var document = Generate(c => c.SchemaFilter<ForeignKeyExclusionSchemaFilter>());

            // Invoices goes because of [InverseProperty] and secret because of the name-matched
            // ignore attribute, while the key itself stays in the schema.
            Assert.DoesNotContain("invoices", Model(document, "Customer").Keys);
            Assert.DoesNotContain("secret", Model(document, "Invoice").Keys);
            Assert.Contains("customerId", Model(document, "Invoice").Keys);
        }

        [Fact]
        public void NullableFormMembersBecomeNullableInTheMultipartBody()
        {
            var document = Generate(c => c.OperationFilter<NullableFormDataOperationFilter>());
            // The filter is expected to set the Null flag only on Comment and Count, whose C#
            // types are nullable.
            var form = Body(document, "/upload", "multipart/form-data");

            Assert.True(IsNullable(form["Comment"]));
            Assert.True(IsNullable(form["Count"]));
        }

        [Fact]
        public void NonNullableFormMembersAndOtherBodiesStayAsTheyAre()
        {
            var document = Generate(c => c.OperationFilter<NullableFormDataOperationFilter>());
            var form = Body(document, "/upload", "multipart/form-data");

            Assert.False(IsNullable(form["Size"]));
            Assert.False(IsNullable(form["Title"]));
            // The URL-encoded body is built from the same UploadForm but is expected to keep
            // Comment non-nullable, because the filter acts on the multipart body only.
            Assert.False(IsNullable(Body(document, "/upload-urlencoded", "application/x-www-form-urlencoded")["Comment"]));
        }

        [Fact]
        public void PropertiesGetFalseZeroAndEmptyStringDefaults()
        {
            // Settings gets one default per type, compared as JSON text.
            var settings = Model(Generate(c => c.SchemaFilter<NullableSchemaFilter>()), "Settings");

            Assert.Equal("false", Default(settings["enabled"]));
            Assert.Equal("0", Default(settings["retries"]));
            Assert.Equal("\"\"", Default(settings["name"]));
        }

        [Fact]
        public void NullableStringAndIntGetNoDefault()
        {
            var settings = Model(Generate(c => c.SchemaFilter<NullableSchemaFilter>()), "Settings");

            // Nullable members are expected to get no default at all, not a null default.
            Assert.Null(settings["note"].Default);
            Assert.Null(settings["limit"].Default);
        }

        [Fact]
        public void DefaultValueAttributeWinsOverZero()
        {
            // Registered as the example does, after the filter that writes zero to every int.
            var pricing = Model(Generate(c =>
            {
                c.SchemaFilter<NullableSchemaFilter>();
                c.SchemaFilter<NumberDefaultValueSchemaFilter>();
            }), "Pricing");

            // Priority's [DefaultValue(5)] replaces the 0 the first filter wrote, and Price has no
            // attribute and keeps 0.
            Assert.Equal("5", Default(pricing["priority"]));
            Assert.Equal("0", Default(pricing["price"]));
        }

        [Fact]
        public void ParameterDefaultsAndNullableNumbers()
        {
            var document = Generate(c => c.SchemaFilter<NumberDefaultValueSchemaFilter>());
            var parameters = document.Paths["/pricing"].Operations![HttpMethod.Get].Parameters!;

            // Page gets 7 from its attribute over its C# default of 3, and size's
            // [DefaultValue(null)] still yields 0.
            Assert.Equal("7", Default(parameters.Single(p => p.Name == "page").Schema!));
            Assert.Equal("0", Default(parameters.Single(p => p.Name == "size").Schema!));
            // The nullable Discount is expected to get no default from this filter.
            Assert.Null(Model(document, "Pricing")["discount"].Default);
        }

        [Fact]
        public void ReportDesignerPathLeavesTheDocument()
        {
            var document = Generate(c => c.DocumentFilter<ShowInSwaggerAttributeFilter>());

            // The route containing ReportDesignerControllerBase is expected to be gone from Paths.
            Assert.False(document.Paths.ContainsKey("/api/ReportDesignerControllerBase/a"));
        }

        [Fact]
        public void EveryMatchingPathLeavesAndTheMatchIsCaseSensitive()
        {
            var document = Generate(c => c.DocumentFilter<ShowInSwaggerAttributeFilter>());

            // Route b is expected to be removed like route a, while route c, the same segment in
            // lower case, is expected to stay because the match is case-sensitive.
            Assert.False(document.Paths.ContainsKey("/api/ReportDesignerControllerBase/b"));
            Assert.True(document.Paths.ContainsKey("/api/reportdesignercontrollerbase/c"));
        }
    }
}
