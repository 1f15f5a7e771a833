// Blank placeholder model source of b01-01-belt-conveyor: one empty node, no geometry.
export const id = "b01-01-belt-conveyor";
export function build() {
  return { id, nodes: [{ name: id }] };
}
