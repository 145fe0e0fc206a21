// Stand-in for the maker's chart renderer, part Xceed.Chart.GraphicsCore (device and drawing enums).
namespace Xceed.Chart.GraphicsCore
{
	public enum RenderDevice { Gdi = 0, GDI = 0, GDIPlus = 1, OpenGL = 2 }
	public enum GradientStyle { Horizontal, Vertical, DiagonalUp, DiagonalDown, FromCorner, FromCenter }
	public enum GradientVariant { Variant1, Variant2, Variant3, Variant4, A = Variant1, B = Variant2, C = Variant3, D = Variant4, LeftToRight = Variant1, RightToLeft = Variant2 }
	public enum ShadowType { None, Solid, Offset, FourPointsConcave, GaussianBlur }
	public enum LinePattern { Solid, Dash, Dot, DashDot, DashDotDot, DashPattern2, Dash3 }
}
