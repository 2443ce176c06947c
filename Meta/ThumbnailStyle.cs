/*
 * Thumbnail styles; `Cut`, `_1` and `BothScaling` are aliases sharing values.
 */
namespace Meta
{
	public enum ThumbnailStyle
	{
		Proportion, 
		Fill, 
		Exscind, 
		FillBackground,
		// 调用者使用的同义名称
		Cut = Exscind, _1 = Fill, BothScaling = Proportion
	}
}
