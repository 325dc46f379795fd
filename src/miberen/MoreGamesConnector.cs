/*
 * Abstract more-games connector with one callback id, 0 for the play button being clicked, and a
 * DisplayMoreGames call left to subclasses.
 */
namespace miberen {

	public abstract class MoreGamesConnector : AbstractBackendConnector {

		public enum CallbackMethods {
			CALLBACK_FIRE_ON_PLAY_BUTTON_CLICKED
		}

		public MoreGamesConnector(string moduleIdentifier, string moduleType, string moduleClass)
			: base(moduleIdentifier, moduleType, moduleClass) {
		}

		public abstract void DisplayMoreGames();
	}
}
