/*
 * Lays out ladder-diagram contacts for a user function block. Each contact is written through
 * WriteContact into the shared StringBuilder, and the nextLocalId and nextExecOrder refs advance
 * as a side effect. BuildPowerBranch walks a boolean tree recursively, putting AND items in series
 * and OR items in parallel stacked downward, and returns the sources for whatever comes next plus
 * the branch's right and bottom edges. BuildContactChain puts a flat list of enable contacts in
 * series from a left-rail id. Both map literal "TRUE"/"FALSE" symbols onto alwaysOnSym, negating
 * isNo for "FALSE".
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using PowerSource = System.Tuple<int, Microsoft.FSharp.Core.FSharpOption<string>>;

namespace Melronor.Codegen
{
    public static partial class Tc6UserFbCore
    {
        // AND/OR tree → horizontal power branches.
        // Returns the sources that feed the next element, the right edge and the bottom edge of the branch.
        internal static PowerBranchResult BuildPowerBranch(string alwaysOnSym, string indent, int contactH, int pinMidY, int branchGap,
            StringBuilder sb, FSharpRef<int> nextLocalId, FSharpRef<int> nextExecOrder,
            FSharpList<PowerSource> sources, int x, int y, VendorBoolTree tree)
        {
            // The new contact's id becomes the only source, with no connection name, and the
            // contact takes 80 units of width and contactH of height; e.g. x=100, y=40,
            // contactH=20 gives rightX 180 and bottomY 60.
            PowerBranchResult SingleContact(int hitId) =>
                new PowerBranchResult(
                    FSharpList<PowerSource>.Cons(new PowerSource(hitId, FSharpOption<string>.None), FSharpList<PowerSource>.Empty),
                    x + 80,
                    y + contactH);

            // The loop only lets a one-item OR replace tree and dispatch again without recursing;
            // every other path returns.
            while (true)
            {
                switch (tree.Tag)
                {
                    case VendorBoolTree.Tags.VBAtom:
                    // Any tag not matched by another case is handled as an atom.
                    default:
                    {
                        var atom = (VendorBoolTree.VBAtom)tree;
                        string sym = atom.sym;
                        bool isNo = atom.isNo;
                        // TRUE atom: contact on the always-on symbol, same polarity
                        if (string.Equals(sym, "TRUE"))
                            return SingleContact(WriteContact(indent, contactH, pinMidY, sb, nextLocalId, nextExecOrder, x, y, isNo, alwaysOnSym, sources));
                        // FALSE atom: contact on the always-on symbol, inverted polarity
                        if (string.Equals(sym, "FALSE"))
                            return SingleContact(WriteContact(indent, contactH, pinMidY, sb, nextLocalId, nextExecOrder, x, y, !isNo, alwaysOnSym, sources));
                        // Any other symbol gets a contact on itself with the atom's own polarity.
                        return SingleContact(WriteContact(indent, contactH, pinMidY, sb, nextLocalId, nextExecOrder, x, y, isNo, sym, sources));
                    }
                    case VendorBoolTree.Tags.VBTrue:
                        // An empty AND below also draws this contact, and an empty OR draws the
                        // isNo=false variant used for VBFalse.
                        return SingleContact(WriteContact(indent, contactH, pinMidY, sb, nextLocalId, nextExecOrder, x, y, true, alwaysOnSym, sources));
                    case VendorBoolTree.Tags.VBFalse:
                        return SingleContact(WriteContact(indent, contactH, pinMidY, sb, nextLocalId, nextExecOrder, x, y, false, alwaysOnSym, sources));
                    // AND sub-tree: elements driven one after another in series.
                    case VendorBoolTree.Tags.VBAnd:
                    {
                        FSharpList<VendorBoolTree> andItems = ((VendorBoolTree.VBAnd)tree).Item;
                        if (andItems.IsEmpty)
                            return SingleContact(WriteContact(indent, contactH, pinMidY, sb, nextLocalId, nextExecOrder, x, y, true, alwaysOnSym, sources));
                        // Each AND item is fed by the previous item's sources, so the items chain
                        // in series on the same y. drivenY starts at y+contactH so the bottom edge
                        // is at least one contact high.
                        FSharpList<PowerSource> drivenSources = sources;
                        int drivenX = x;
                        int drivenY = y + contactH;
                        foreach (VendorBoolTree item in andItems)
                        {
                            PowerBranchResult branch = BuildPowerBranch(alwaysOnSym, indent, contactH, pinMidY, branchGap, sb, nextLocalId, nextExecOrder, drivenSources, drivenX, y, item);
                            drivenSources = branch.sources;
                            // A 30-unit gap separates items; e.g. two atoms from x=0 give rightX
                            // 80, next start 110, rightX 190, drivenX 220.
                            drivenX = branch.rightX + 30;
                            drivenY = Math.Max(drivenY, branch.bottomY);
                        }
                        // Removes the trailing gap, so the example above returns rightX 190.
                        return new PowerBranchResult(drivenSources, drivenX - 30, drivenY);
                    }
                    case VendorBoolTree.Tags.VBOr:
                    {
                        FSharpList<VendorBoolTree> orItems = ((VendorBoolTree.VBOr)tree).Item;
                        if (orItems.IsEmpty)
                            return SingleContact(WriteContact(indent, contactH, pinMidY, sb, nextLocalId, nextExecOrder, x, y, false, alwaysOnSym, sources));
                        // Single-element OR: draw the element itself.
                        if (orItems.Tail.IsEmpty)
                        {
                            tree = orItems.Head;
                            continue;
                        }
                        // OR with ≥2 branches: each branch starts at x, stacked downwards.
                        // Distinct sources of all branches are collected into the returned list.
                        var collected = new List<PowerSource>();
                        // Starting at x+80 keeps the OR at least one contact wide, even if a
                        // branch ends further left.
                        int branchX = x + 80;
                        int branchY = y;
                        foreach (VendorBoolTree item in orItems)
                        {
                            // Every branch gets the same incoming sources and starts at x, one
                            // below the other.
                            PowerBranchResult branch = BuildPowerBranch(alwaysOnSym, indent, contactH, pinMidY, branchGap, sb, nextLocalId, nextExecOrder, sources, x, branchY, item);
                            foreach (PowerSource src in branch.sources)
                            {
                                // Tuple equality compares id and option, so a source reached by
                                // several branches is listed once, in order of first appearance.
                                if (!collected.Contains(src))
                                    collected.Add(src);
                            }
                            branchX = Math.Max(branchX, branch.rightX);
                            // For example, with y=0, contactH=20, branchGap=10 and two single
                            // contacts: bottoms 20 then 50, branchY ends at 60.
                            branchY = branch.bottomY + branchGap;
                        }
                        // Subtracting branchGap drops the gap after the last branch, giving
                        // bottomY 50 in that example.
                        return new PowerBranchResult(SeqModule.ToList(collected), branchX, branchY - branchGap);
                    }
                }
            }
        }

        // Chains EN contacts horizontally, the first one fed from the left rail.
        // Returns (sources after the last contact, x after the last contact).
        internal static Tuple<FSharpList<PowerSource>, int> BuildContactChain(string alwaysOnSym, string indent, int contactH, int pinMidY,
            StringBuilder sb, FSharpRef<int> nextLocalId, FSharpRef<int> nextExecOrder,
            int leftRailId, int startX, int y, FSharpList<Tuple<bool, string>> enContacts)
        {
            // The first contact is fed only from the left rail.
            FSharpList<PowerSource> enSources = FSharpList<PowerSource>.Cons(new PowerSource(leftRailId, FSharpOption<string>.None), FSharpList<PowerSource>.Empty);
            int enX = startX;
            foreach (Tuple<bool, string> contact in enContacts)
            {
                string rawSym = contact.Item2;
                bool isNo = contact.Item1;
                bool contactIsNo;
                string contactSym;
                if (string.Equals(rawSym, "TRUE"))
                {
                    contactIsNo = isNo;
                    contactSym = alwaysOnSym;
                }
                else if (string.Equals(rawSym, "FALSE"))
                {
                    contactIsNo = !isNo;
                    contactSym = alwaysOnSym;
                }
                else
                {
                    contactIsNo = isNo;
                    contactSym = rawSym;
                }
                // Each contact is fed by the previous one, so the list forms a single series
                // chain.
                int en = WriteContact(indent, contactH, pinMidY, sb, nextLocalId, nextExecOrder, enX, y, contactIsNo, contactSym, enSources);
                // Replacing the list keeps only the newest contact as the source for the next one.
                enSources = FSharpList<PowerSource>.Cons(new PowerSource(en, FSharpOption<string>.None), FSharpList<PowerSource>.Empty);
                // Contacts sit 110 units apart, so the returned x is startX + 110 × count. An
                // empty list returns the rail source and startX unchanged.
                enX = enX + 110;
            }
            return new Tuple<FSharpList<PowerSource>, int>(enSources, enX);
        }
    }
}
