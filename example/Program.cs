/*
 * The library's example: a small web app that registers the six filters in AddSwaggerGen and
 * serves the generated document at /swagger/v1/swagger.json.
 */
using Microsoft.AspNetCore.Mvc;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using Talrenia.AspNetCore.Swagger;

// Starts a web app that documents its controllers through Swagger generation and serves that
// document through UseSwagger. The filter registrations go in the AddSwaggerGen callback, and
// MapControllers exposes the orders endpoints. Order and OrderUpload give the filters things to
// act on: defaults, nullable members, a foreign-key navigation and form fields.
var builder = WebApplication.CreateBuilder(args);
builder.Services.AddControllers();
builder.Services.AddSwaggerGen(c =>
{
    c.OperationFilter<ExcludeTelerikFromSwaggerOperationFilter>();
    c.SchemaFilter<ForeignKeyExclusionSchemaFilter>();
    c.OperationFilter<NullableFormDataOperationFilter>();
    c.SchemaFilter<NullableSchemaFilter>();
    // Registered after NullableSchemaFilter, the order the tests check, so that Priority ends with
    // its attribute value of 5 rather than the zero given to ints.
    c.SchemaFilter<NumberDefaultValueSchemaFilter>();
    c.DocumentFilter<ShowInSwaggerAttributeFilter>();
});

var app = builder.Build();
app.UseSwagger();
app.MapControllers();
app.Run();

public class Customer
{
    public int Id { get; set; }
}

public class Order
{
    public bool Paid { get; set; }
    public int Quantity { get; set; }
    public decimal Price { get; set; }
    [DefaultValue(5)]
    public int Priority { get; set; }
    public string Reference { get; set; } = "";
    public string? Note { get; set; }
    public int CustomerId { get; set; }
    /// <summary>
    /// The tests expect a navigation like this to leave the schema while its CustomerId key stays.
    /// </summary>
    [ForeignKey(nameof(CustomerId))]
    public Customer? Customer { get; set; }
}

public class OrderUpload
{
    public string? Comment { get; set; }
    public int? Count { get; set; }
}

[ApiController]
[Route("orders")]
public class OrdersController : ControllerBase
{
    [HttpPost]
    public ActionResult<Order> Create(Order order) => order;

    /// <summary>
    /// With [FromForm] the body is sent as multipart/form-data, the body whose nullable members the
    /// form filter handles.
    /// </summary>
    [HttpPost("upload")]
    public IActionResult Upload([FromForm] OrderUpload upload) => Ok();
}
