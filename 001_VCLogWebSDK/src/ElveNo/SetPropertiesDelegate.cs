namespace ElveNo
{
	public delegate void SetPropertiesDelegate(JsonObject property);
}
