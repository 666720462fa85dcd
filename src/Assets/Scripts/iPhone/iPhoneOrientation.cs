/// <summary>
/// Device orientations numbered 1 to 7, so the zero default names no member.
/// </summary>
public enum iPhoneOrientation {
    Unknown = 0x1,
    Portrait = 0x2,
    PortraitUpsideDown = 0x3,
    LandscapeLeft = 0x4,
    LandscapeRight = 0x5,
    FaceUp = 0x6,
    FaceDown = 0x7,
}
