/*
 * xUnit tests of the JSON classes and field helpers: caller JSON is read and written back through
 * JsonObject and JsonProperty, nested messages are built in code, malformed text is rejected,
 * fields are typed from JSON, and the field mapping XML file is read.
 */
using System;
using System.IO;
using VCLogWebSDK;
using VCLogWebSDK.Model;
using Xunit;

public class JsonTests
{
    [Fact]
    public void ReadsWhatCallersSendAndWritesItBack()
    {
        // The comma and colon inside f2's quotes test that splitting respects strings; output
        // never adds spaces, so the written text loses the one after the first comma.
        var json = new JsonObject("{\"f1\":100, \"f2\":\"a b,c:d\",\"ok\":true,\"none\":null,\"list\":[1,\"x\",{\"k\":2}],\"obj\":{\"n\":-1.5}}");
        Assert.Equal(JsonPropertyType.Number, json["f1"].Type);
        // The number is held as decimal 100m and converted to int by GetValue<int>.
        Assert.Equal(100, json["f1"].GetValue<int>());
        Assert.Equal("a b,c:d", json["f2"].GetValue());
        Assert.Equal(true, json["ok"].GetValue());
        Assert.Equal(JsonPropertyType.Null, json["none"].Type);
        Assert.Equal("[1,\"x\",{\"k\":2}]", json["list"].ToString());
        // GetValue boxes a decimal, so the expected value must be decimal: a double -1.5 would
        // compare unequal.
        Assert.Equal(-1.5m, json["obj"]["n"].GetValue());
        Assert.Equal("{\"f1\":100,\"f2\":\"a b,c:d\",\"ok\":true,\"none\":null,\"list\":[1,\"x\",{\"k\":2}],\"obj\":{\"n\":-1.5}}", json.ToString());

        // Braces and brackets inside string values must not change the nesting depth.
        var braces = new JsonObject("{\"a\":\"x}\",\"b\":\"[y\",\"c\":1}");
        Assert.Equal("x}", braces["a"].GetValue());
        Assert.Equal("[y", braces["b"].GetValue());
        Assert.Equal(1, braces["c"].GetValue<int>());
    }

    [Fact]
    public void BuildsNestedValuesAsTheLicenceSdkDoes()
    {
        var message = new JsonObject();
        message["data"] = new JsonProperty(new JsonObject());
        message["data"]["Name"] = new JsonProperty("VC.LicSDK.x");
        message["data"]["Type"] = new JsonProperty(1);
        // The long goes through Convert.ToDecimal and is written as 12.
        message["sn"] = new JsonProperty(12L);
        var channels = new JsonProperty();
        // Add on a fresh Null property turns it into an array holding the object.
        channels.Add(new JsonObject { ["VoiceID"] = new JsonProperty(1) });
        message["Channels"] = channels;
        Assert.Equal("{\"data\":{\"Name\":\"VC.LicSDK.x\",\"Type\":1},\"sn\":12,\"Channels\":[{\"VoiceID\":1}]}", message.ToString());

        var reply = new JsonObject("{\"errcode\":0,\"retcode\":{\"result\":{\"data\":{\"lic\":3}}}}");
        // GetValue on an object property returns the JsonObject itself, whose ToString gives the
        // nested text.
        Assert.Equal("{\"data\":{\"lic\":3}}", reply["retcode"]["result"].GetValue().ToString());
        Assert.Null(reply["missing"]);
    }

    [Fact]
    public void RejectsMalformedText()
    {
        string msg = string.Empty;
        // A bare word fails the number parse, and GetFieldList is expected to return null and fill
        // msg rather than throw; a top-level array is also expected to give null.
        Assert.Null(FieldOperator.GetFieldList("{\"f1\":abc}", ref msg));
        Assert.NotEmpty(msg);
        Assert.Null(FieldOperator.GetFieldList("[1]", ref msg));
        // The JsonObject constructor throws instead of reporting through msg.
        Assert.Throws<ArgumentException>(() => new JsonObject("not json"));
    }

    [Fact]
    public void FieldListTypesNumbersAndStrings()
    {
        string msg = string.Empty;
        var fields = FieldOperator.GetFieldList("{\"CustomerID\":7,\"CustomerName\":\"Ann\"}", ref msg);
        // Fields are expected in the JSON's order, numbers typed Numeric and text typed String.
        Assert.Equal(FieldType.Numeric, fields[0].Type);
        Assert.Equal("7", fields[0].Value.ToString());
        Assert.Equal(FieldType.String, fields[1].Type);
        Assert.Equal("Ann", fields[1].Value);
    }

    [Fact]
    public void MappingFileReader()
    {
        string msg = string.Empty;
        // ReservedFieldMapping.xml must be copied next to the test assembly.
        string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ReservedFieldMapping.xml");
        var list = FieldMappingOperator.GetFieldMappingList(file, ref msg);
        Assert.Equal("ReservedOne", list[0].FieldName);
        Assert.Equal("CustomerName", list[0].CustomerName);
        Assert.Equal("numeric", list[1].FieldType);
        Assert.Equal("ReservedOne", FieldMappingOperator.GetFirstMappingFieldName(file, ref msg));
        Assert.Equal("CustomerID", FieldMappingOperator.GetMappingFieldName(file, "customerid", ref msg));
        // An unknown name is expected to give an empty string with msg starting -100, and an
        // unreadable file null with msg starting -600.
        Assert.Equal(string.Empty, FieldMappingOperator.GetMappingFieldName(file, "Nobody", ref msg));
        Assert.StartsWith("-100", msg);
        Assert.Null(FieldMappingOperator.GetFieldMappingList("missing.xml", ref msg));
        Assert.StartsWith("-600", msg);
    }
}
