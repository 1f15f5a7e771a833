using System;

namespace Melronor.Ir;

/// <summary>
/// One item a scaffolding run adds to the source. The runs of this version add none (the DSL and
/// its Work/Call DAG are kept as written), so HmiScaffoldResult.Added is always empty and nothing
/// reads an item's members.
/// </summary>
[Serializable]
public sealed class HmiScaffoldItem
{
}
