// Blank placeholder model source of a01-01-six-axis-robot: one empty node, no geometry.
export const id = "a01-01-six-axis-robot";
export function build() {
  return { id, nodes: [{ name: id }] };
}
