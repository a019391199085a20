/*
 * Wraps an order request and hands both serialization directions to it, so its wire format is that
 * of the order request.
 */
using LandeRo.Network;

namespace TorviNex.Types;
public class OrderCancelRequestData : NetworkData {
  public OrderRequestData orderRequest = new();

  public override byte[] Serialize() => orderRequest.Serialize();

  public override bool Deserialize(byte[] data) => orderRequest.Deserialize(data);
}
