namespace LandeRo.Network
{
    public class AutoStopsAlgorithmsRequestData : NetworkData
    {
        public override byte[] Serialize()
        {
            return new byte[0];
        }

        public override bool Deserialize(byte[] data)
        {
            return data != null;
        }
    }
}
