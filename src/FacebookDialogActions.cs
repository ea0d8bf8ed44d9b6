/// <summary>
/// The Facebook dialog waiting for its answer; None is no dialog.
/// </summary>
public enum FacebookDialogActions {
	None,
	GiftEnergy,
	InviteFriends,
	PostStory
}
