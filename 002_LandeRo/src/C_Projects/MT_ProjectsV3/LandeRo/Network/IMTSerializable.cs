/*
 * Contract for turning an object into bytes and back; Deserialize reports success.
 */
namespace LandeRo.Network
{
    public interface IMTSerializable
    {
        byte[] Serialize();
        bool Deserialize(byte[] data);
    }
}
