namespace LandeRo.Network
{
    public class LiveMarketAlgorithmsRequestData : NetworkData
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
