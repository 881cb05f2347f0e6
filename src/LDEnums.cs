//==============================================
// GAME ENUMS
//==============================================
// The first member of each is the default that an unset field holds.

public enum EGameState			{ gameplay, waiting_for_dialog, gameover, paused }
public enum EMoveState			{ normal, attacking, powering_up }
public enum ETrackingTargetState	{ advance_towards, keep_distance, heading_for_exit }
public enum EAllegiance			{ friendly, enemy }
public enum ECastingState		{ waiting_to_start, casting_in_process }
public enum ETreasureType		{ money, weapons, lore, artifact }
