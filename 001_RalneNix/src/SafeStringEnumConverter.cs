using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Reflection;

public class SafeStringEnumConverter<T> : StringEnumConverter where T : Enum
{
    private readonly T defaultValue;

    public SafeStringEnumConverter() { }
    public SafeStringEnumConverter(T defaultValue) => this.defaultValue = defaultValue;

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        try
        {
            return base.ReadJson(reader, objectType, existingValue, serializer);
        }
        catch
        {
            // Any read failure, such as an unknown name or a wrong token type, yields the fallback
            // instead of throwing. With the parameterless constructor, the fallback is default(T).
            return defaultValue;
        }
    }

    /// <summary>
    /// Only claims T, and only when the fallback is a defined member. With the parameterless
    /// constructor, that means the zero value must be defined.
    /// </summary>
    public override bool CanConvert(Type objectType) => base.CanConvert(objectType) &&
                                                        objectType.GetTypeInfo().IsEnum &&
                                                        objectType == typeof(T) &&
                                                        Enum.IsDefined(objectType, defaultValue);
}
