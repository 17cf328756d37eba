// Saved by name.
public enum TutorialKey { TAP_KILL, TAP_HEAL, CALL, BOOST, SUMMON }
