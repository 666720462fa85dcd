/// <summary>
/// Touch phases numbered 1 to 5, so the zero default names no member.
/// </summary>
public enum iPhoneTouchPhase {
    Began = 0x1,
    Moved = 0x2,
    Stationary = 0x3,
    Ended = 0x4,
    Canceled = 0x5,
}
