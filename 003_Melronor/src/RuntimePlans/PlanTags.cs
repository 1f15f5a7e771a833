namespace RuntimePlans;
/// <summary>
/// Fixed ASCII byte tags that mark stored core and execution plans. Both plan formats hold the tag
/// in a 20-byte field, so each tag is the first 20 bytes of its name.
/// </summary>
internal static class PlanTags
{
    internal static readonly byte[] CorePlanTag = System.Text.Encoding.ASCII.GetBytes("MELRONOR_RT_CORE_PLAN_V2")[..20];
    internal static readonly byte[] ExecPlanTag = System.Text.Encoding.ASCII.GetBytes("MELRONOR_RT_EXEC_PLAN_V2")[..20];
    /// <summary>
    /// Shared mutable field with no synchronisation shown here.
    /// </summary>
    internal static int Generation;
}
