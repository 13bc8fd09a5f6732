/*
 * Holds string identifiers for achievements and events, with the kind shown by each constant's
 * prefix.
 */
namespace Sniper
{
	/// <summary>
	/// Being const, each value is copied into calling code at compile time, so changing one needs
	/// callers rebuilt as well as this class.
	/// </summary>
	public static class GPGSIds
	{
		public const string achievement_veteran = "<achievement_veteran_id>";
		/// <summary>
		/// Member names use lowercase snake_case, so a new identifier added here should keep the
		/// achievement_ or event_ prefix to stay grouped with its kind.
		/// </summary>
		public const string achievement_life_through_sight = "<achievement_life_through_sight_id>";
		public const string achievement_marksman_sergeant = "<achievement_marksman_sergeant_id>";
		public const string achievement_iron_man = "<achievement_iron_man_id>";
		/// <summary>
		/// Event identifiers sit among achievement ones in no particular order; the event_ prefix
		/// is the only thing that tells them apart.
		/// </summary>
		public const string event_coins_spent = "<event_coins_spent_id>";
		public const string achievement_snipers_supremacy = "<achievement_snipers_supremacy_id>";
		/// <summary>
		/// The spelling recieved is part of the member name, so references must use it exactly as
		/// written.
		/// </summary>
		public const string event_cash_recieved = "<event_cash_recieved_id>";
		public const string achievement_professional = "<achievement_professional_id>";
		public const string achievement_beginner = "<achievement_beginner_id>";
		public const string achievement_snipers_confidence = "<achievement_snipers_confidence_id>";
		public const string achievement_favorite_of_the_crowd = "<achievement_favorite_of_the_crowd_id>";
		public const string achievement_try_out_the_iron_sight = "<achievement_try_out_the_iron_sight_id>";
		public const string achievement_first_win = "<achievement_first_win_id>";
		public const string achievement_marksman_captain = "<achievement_marksman_captain_id>";
		public const string achievement_welcome = "<achievement_welcome_id>";
		public const string achievement_hawkeye = "<achievement_hawkeye_id>";
		public const string achievement_iron_fist = "<achievement_iron_fist_id>";
		public const string achievement_iron_king = "<achievement_iron_king_id>";
		public const string achievement_marksman_rookie = "<achievement_marksman_rookie_id>";
		public const string achievement_youre_gonna_go_far = "<achievement_youre_gonna_go_far_id>";
		public const string event_coins_recieved = "<event_coins_recieved_id>";
		public const string achievement_perfectionist = "<achievement_perfectionist_id>";
		public const string achievement_amateur = "<achievement_amateur_id>";
		public const string achievement_sharpshooter = "<achievement_sharpshooter_id>";
		public const string achievement_master_of_bullseyes = "<achievement_master_of_bullseyes_id>";
		public const string achievement_marksman_general = "<achievement_marksman_general_id>";
		public const string event_cash_spent = "<event_cash_spent_id>";
		public const string achievement_unstoppable = "<achievement_unstoppable_id>";
		/// <summary>
		/// The class is static and holds no state; it only supplies these constants.
		/// </summary>
		public const string achievement_first_look = "<achievement_first_look_id>";
	}
}
