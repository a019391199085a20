using LandeRo.Network;

namespace TorviNex.Types;
public class OrderCancelRequestData : NetworkData {
  public OrderRequestData orderRequest = new();
}
