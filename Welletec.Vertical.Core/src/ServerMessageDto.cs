/*
 * JSON message envelope with fixed lower-case names: an optional checkout id, a type, and a
 * payload serialized by its runtime type.
 */
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core;

public class ServerMessageDto(int? checkoutId, ServerMessageType type, object data)
{
    [JsonPropertyName("checkoutId")]
    public int? CheckoutId { get; set; } = checkoutId;

    [JsonPropertyName("type")]
    public ServerMessageType Type { get; set; } = type;

    [JsonPropertyName("data")]
    public object Data { get; set; } = data;
}
