/*
 * Declares a callback type that takes one JsonObject of properties and returns nothing.
 */
namespace VCLogWebSDK
{
	public delegate void SetPropertiesDelegate(JsonObject property);
}
