// Parsed by name from the MissionEncounters bossType column.
public enum BossEncounter { MINI_BOSS, NORMAL, SUPER_BOSS }
