/// <summary>
/// Each member is a distinct power of two, so several filters can be combined with bitwise OR.
/// </summary>
public enum BingImageFilter {
	DEFAULT = 0x1,
	SIZE_SMALL = 0x2,
	SIZE_MED = 0x4,
	SIZE_LARGE = 0x8,
	ASPECT_SQUARE = 0x10,
	ASPECT_WIDE = 0x20,
	ASPECT_TALL = 0x40,
	COLOR = 0x80,
	MONOCHROME = 0x100,
	STYLE_PHOTO = 0x200,
	STYLE_GRAPHIC = 0x400
}
