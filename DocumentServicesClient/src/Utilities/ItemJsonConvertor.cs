/*
 * Chooses the concrete model for each Item as Newtonsoft.Json reads it. ReadJson loads the object,
 * finds itemType under any letter case of that name, creates the matching subclass, and has the
 * serializer fill it from a reader over the loaded copy. CanWrite is false, so writing uses the
 * serializer's default handling and WriteJson is not called.
 */
using System;
using DocumentServicesClient.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DocumentServicesClient.Utilities
{
    /// <summary>
    /// Reads an Item as the subclass that its itemType names, so Children and ParentItem come back
    /// with their real types.
    /// </summary>
    public class ItemJsonConvertor : JsonConverter
    {
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            return typeof(Item).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            var json = JObject.Load(reader);
            var itemType = json.GetValue("itemType", StringComparison.OrdinalIgnoreCase)?.ToString();
            Item item;
            switch (itemType)
            {
                case "Folder": item = new Folder(); break;
                case "Project": item = new Project(); break;
                case "Client": item = new Client(); break;
                case "Document": item = new Document(); break;
                case "Container": item = new Container(); break;
                // The value itself is matched with exact case. An itemType of folder, a missing
                // one or an unknown one therefore creates the requested type, which then needs a
                // public parameterless constructor.
                default: item = (Item)Activator.CreateInstance(objectType); break;
            }

            using (var itemReader = json.CreateReader())
            {
                serializer.Populate(itemReader, item);
            }
            return item;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
