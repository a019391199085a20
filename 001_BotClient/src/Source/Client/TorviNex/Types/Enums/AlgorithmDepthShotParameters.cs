namespace TorviNex.Types.Enums;

public static class AlgorithmDepthShotParameters {
  public const string quoteAssetVolumeLevel = "quoteAssetVolumeLevel";
  public const string minDistance = "minDistance";
  public const string maxDistance = "maxDistance";
  public const string volumeBuffer = "volumeBuffer";
}
