using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace RalneNix.Models.RoutingCards
{
    /// <summary>
    /// Reads polymorphic routing cards by dispatching on the JSON "Type" property. Read-only:
    /// writing throws.
    /// </summary>
    public class RoutingCardJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(RoutingCard).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Load Jobj
            JObject jsonObject = JObject.Load(reader);

            // Read Routing Card Type
            // A missing "Type" property throws a NullReferenceException here, and an unknown name
            // throws the generic exception. Enum.TryParse also accepts numeric strings.
            if (!Enum.TryParse(jsonObject["Type"].ToString(), out RoutingCardTypes cardType))
            {
                throw new Exception("Error parsing Routing Card Type");
            }

            // Initialize by type using factory
            // The instance serves only to supply the concrete type for deserializing.
            RoutingCard card = RoutingCardFactory.Get(cardType);

            // Map JSON to Object
            return JsonConvert.DeserializeObject(jsonObject.ToString(), card.GetType());
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }
    }
}
