namespace LandeRo.Types
{
    public interface IBlackListAssetInfo : IBlackListAsset
    {
        long FromTimeStamp { get; }

        long ToTimeStamp { get; }
    }
}
