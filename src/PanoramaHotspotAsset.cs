/// <summary>
/// The data of a panorama hotspot: a collectible's data under its own asset type.
/// </summary>
public class PanoramaHotspotAsset : Eltalix.CollectibleData {}
