namespace LandeRo
{
    /// <summary>
    /// LiteNetLib channels. Channels 0..3 carry requests sent with their NetworkMessagePriority as the channel number.
    /// </summary>
    public enum DeliveryChannel : byte
    {
        Control = 4,
        ClientRequestV0,
        NumberOfChannels
    }
}
