//generic artifact class, some may contain a task if some time change is involved

public class Artifact : InventoryItem {
    /// <summary>
    /// Index read by the MathUtil artifact helpers and carried into copies by CopyAttributes.
    /// </summary>
    public int artifactIndex;
    public int level;
    public int tier;
    public int encounter;
    public int cost;
    /// <summary>
    /// Undo callback for the applied bonus. LevelUp calls it without a null check, so each subclass
    /// here assigns it in its constructor.
    /// </summary>
    public VoidDelegate Revert;

    public Artifact(string id)
        : base(id) {
        level = 0;
        cost = 1;
        tier = 1;
        encounter = 1;
    }

    public virtual void Update() {
        
    }

    public virtual Artifact Copy() {
        var copy = new Artifact(id);
        CopyAttributes(this, copy);
        return copy;
    }

    public virtual void UpdateValues() {

    }

    /// <summary>
    /// Removes the bonus worked out for the old level, raises the level, recomputes the values,
    /// then reapplies them through ResolveRoutine. If the revert ran after UpdateValues, it would
    /// subtract the new value and leave the old bonus in place.
    /// </summary>
    public virtual void LevelUp() {
        Revert();
        level++;
        UpdateValues();
        ResolveRoutine();
    }

    /// <summary>
    /// Only sprite, index, artifactIndex and cost carry over. Level, tier and encounter keep the
    /// constructor defaults in the copy (0, 1, 1).
    /// </summary>
    public static void CopyAttributes (Artifact source, Artifact dest) {
        dest.spriteName = source.spriteName;
        dest.index = source.index;
        dest.artifactIndex = source.artifactIndex;
        dest.cost = source.cost;
    }
}
