/*
 * The controllers and models the tests document: each gives one filter something to act on.
 */
using Microsoft.AspNetCore.Mvc;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;

namespace Talrenia.AspNetCore.Swagger.Tests
{
    /// <summary>
    /// The tests expect Invoices, with its [InverseProperty], to be dropped from this schema and Id
    /// to stay.
    /// </summary>
    public class Customer
    {
        public int Id { get; set; }
        [InverseProperty(nameof(Invoice.Customer))]
        public List<Invoice> Invoices { get; set; } = new();
    }

    /// <summary>
    /// The tests expect both the Customer navigation and Secret to be removed from this schema, and
    /// CustomerId to stay.
    /// </summary>
    public class Invoice
    {
        public int CustomerId { get; set; }
        [ForeignKey(nameof(CustomerId))]
        public Customer? Customer { get; set; }
        /// <summary>
        /// This attribute is Other.JsonIgnore, declared below, so it is dropped only because the
        /// filter matches it by name.
        /// </summary>
        [Other.JsonIgnore]
        public string? Secret { get; set; }
    }

    /// <summary>
    /// Comment and Count are nullable and Size and Title are not; only the first two are expected
    /// to be marked nullable in the multipart body.
    /// </summary>
    public class UploadForm
    {
        public string? Comment { get; set; }
        public int? Count { get; set; }
        public int Size { get; set; }
        public string Title { get; set; } = "";
    }

    /// <summary>
    /// Holds one member per default case: bool gives false, int gives 0, string gives "", and the
    /// nullable Note and Limit get no default.
    /// </summary>
    public class Settings
    {
        public bool Enabled { get; set; }
        public int Retries { get; set; }
        public string Name { get; set; } = "";
        public string? Note { get; set; }
        public int? Limit { get; set; }
    }

    /// <summary>
    /// Price has no attribute and is expected to default to 0, Priority is expected to take 5, and
    /// the nullable Discount is expected to get none.
    /// </summary>
    public class Pricing
    {
        public decimal Price { get; set; }
        [DefaultValue(5)]
        public int Priority { get; set; }
        public int? Discount { get; set; }
    }

    [ApiController]
    public class ShopController : ControllerBase
    {
        [HttpGet("not-telerik")]
        public int NotTelerik() => 1;

        [HttpPost("invoices")]
        public Invoice Create(Invoice invoice) => invoice;

        [HttpPost("upload")]
        public IActionResult Upload([FromForm] UploadForm form) => Ok();

        /// <summary>
        /// This is the same form sent URL-encoded, which the tests expect to stay unchanged.
        /// </summary>
        [HttpPost("upload-urlencoded")]
        [Consumes("application/x-www-form-urlencoded")]
        public IActionResult UploadUrlEncoded([FromForm] UploadForm form) => Ok();

        [HttpPost("settings")]
        public Settings Save(Settings settings) => settings;

        [HttpGet("pricing")]
        public Pricing Price([DefaultValue(null)] int size, [DefaultValue(7)] int page = 3) => new();

        /// <summary>
        /// This route and the next hold the exact-case ReportDesignerControllerBase segment and are
        /// expected to be removed from the document, while the lower-case route below stays.
        /// </summary>
        [HttpGet("api/ReportDesignerControllerBase/a")]
        public int ReportA() => 1;

        [HttpGet("api/ReportDesignerControllerBase/b")]
        public int ReportB() => 1;

        [HttpGet("api/reportdesignercontrollerbase/c")]
        public int ReportC() => 1;
    }
}

namespace Telerik.Reporting
{
    /// <summary>
    /// The tests expect this operation's responses to be emptied, while /not-telerik in
    /// ShopController keeps its own.
    /// </summary>
    [ApiController]
    public class ReportsController : ControllerBase
    {
        [HttpGet("telerik")]
        public int Get() => 1;
    }
}

namespace Other
{
    // Another library's ignore attribute, which the foreign-key filter matches by name.
    public class JsonIgnoreAttribute : Attribute
    {
    }
}
