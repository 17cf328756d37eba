/// <summary>
/// PartyManager sets PARTY when calling a hero and BENCH on its return.
/// </summary>
public enum HeroPlacement { PARTY, BENCH, RAID }
