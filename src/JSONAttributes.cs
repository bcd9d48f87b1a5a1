/*
 * Marker attributes for fields and properties read by JSON mapping code, plus an exception type
 * for it. JSONName also carries an explicit key name.
 */
using System;

public class JSONAttribute : System.Attribute {}

[AttributeUsageAttribute(AttributeTargets.Field | AttributeTargets.Property)]
public class JSONValue : JSONAttribute {}
[AttributeUsageAttribute(AttributeTargets.Field | AttributeTargets.Property)]
public class JSONOptional : JSONAttribute {}
[AttributeUsageAttribute(AttributeTargets.Field | AttributeTargets.Property)]
public class JSONContainerKey : JSONAttribute {}
[AttributeUsageAttribute(AttributeTargets.Field | AttributeTargets.Property)]
public class JSONName : JSONAttribute
{
	public string name;
	
	public JSONName(String name)
	{
		this.name = name;
	}
}


public class JSONException : Exception
{
	string message;

	public JSONException()
	{
	}

	public JSONException(string message)
	{
		this.message = message;
	}

	/// <summary>
	/// Returns only the stored text, so an exception made with the parameterless constructor has a
	/// null Message.
	/// </summary>
	public override String Message
	{
		get
		{
			return this.message;
		}
	}
}
