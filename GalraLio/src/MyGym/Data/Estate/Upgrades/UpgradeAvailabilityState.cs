namespace GalraLio.MyGym.Data.Estate.Upgrades
{
	/// <summary>
	/// Two separate checks: whether the upgrade feature is unlocked, then whether its equipment is
	/// owned and has room.
	/// </summary>
	public enum UpgradeAvailabilityState
	{
		// the upgrade itself is locked
		FeatureUnavailable, 
		FeatureAvailable,

		// the equipment required for the upgrade is not in user's possession
		EquipmentLocked,
		EquipmentAvailable,
		/// <summary>
		/// The equipment is owned but cannot take more upgrades.
		/// </summary>
		EquipmentFull
	}
}
