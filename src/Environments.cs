/// <summary>
/// The pasture themes. kUndefined stands for "no theme". The farm is the theme a new game starts
/// in, and kDefault names that same value (PastureLimitter treats the default theme as the one
/// that starts with no pasture extension bought). Saves and the file names of the per-theme saves
/// use the member names; for the shared value the runtime reports "kFarm".
/// </summary>
public enum Environments
{
	kUndefined = 0,
	kFarm,
	kWinter,
	kPirate,
	kWildWest,

	kDefault = kFarm,
}
