using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

// Maps JSON objects onto the public instance fields of a type, by field name or by its JSONName.
// Every mapped field must be present unless marked JSONOptional. Objects implementing IJSONObject
// get DoneParsing once filled in.
public static class JSON
{
	private class FieldResolver : DefaultContractResolver
	{
		protected override List<MemberInfo> GetSerializableMembers(Type objectType)
		{
			return objectType.GetFields(BindingFlags.Instance | BindingFlags.Public).Cast<MemberInfo>().ToList();
		}

		protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
		{
			JsonProperty property = base.CreateProperty(member, memberSerialization);
			JSONName jsonName = member.GetCustomAttribute<JSONName>(true);
			if (jsonName != null)
			{
				property.PropertyName = jsonName.name;
			}
			property.Required = member.IsDefined(typeof(JSONOptional), true) ? Required.Default : Required.AllowNull;
			return property;
		}

		protected override JsonObjectContract CreateObjectContract(Type objectType)
		{
			JsonObjectContract contract = base.CreateObjectContract(objectType);
			if (typeof(IJSONObject).IsAssignableFrom(objectType))
			{
				contract.OnDeserializedCallbacks.Add((obj, context) => { ((IJSONObject)obj).DoneParsing(); });
			}
			return contract;
		}
	}

	private static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new FieldResolver() };

	// Null when the text is not JSON or does not fit T.
	public static T ToObjectSafe<T>(string text) where T : class
	{
		try
		{
			return JsonConvert.DeserializeObject<T>(text, settings);
		}
		catch (JsonException)
		{
			return null;
		}
	}
}
