/// <summary>
/// Enumerates five categories, Stat through CombatResult, as named constants.
/// </summary>
public enum Terms {
	Stat,
	UIElement,
	Roll,
	DieSide,
	CombatResult
}
