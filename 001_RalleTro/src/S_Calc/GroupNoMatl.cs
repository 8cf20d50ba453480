/*
 * Fills a caller-supplied list with a fixed lookup table that pairs a group number with one
 * display row of material names. Each row's Matl text holds three fixed-width columns under the
 * header "Forgings Castings Plates", with ". . ." marking an empty cell. A group with more names
 * than fit in one row spans several rows. The single static method clears the list and then
 * appends every row in a fixed order, so the list's content after the call never depends on what
 * it held before. GroupNo is text rather than a number and repeats across rows, so it cannot serve
 * as a unique key.
 */
using System.Collections.Generic;

namespace RalleTro.S_Calc {
    /// <summary>
    /// Each instance is one row of the table. Both properties start as "", so a new instance holds
    /// no null unless a caller assigns one.
    /// </summary>
    public class GroupNoMatl {
        /// <summary>
        /// Holds text such as "1.10" or the header "Gr #". Under ordinal string comparison "1.10"
        /// sorts before "1.9", so any ordering by group should follow list position or parse the
        /// number rather than sort these strings.
        /// </summary>
        public string GroupNo { set; get; } = "";
        /// <summary>
        /// Space-padded columns: the first two entries are each padded to 21 characters (for
        /// example "A 105" followed by 16 spaces), so the third entry starts at offset 42. The last
        /// entry is not padded, so string length varies from row to row and column slicing must not
        /// assume a fixed total width.
        /// </summary>
        public string Matl { set; get; } = "";

        /// <summary>
        /// Works in place on the list the caller passes and returns nothing. A null argument fails
        /// at Clear with a NullReferenceException before any row is added. On return the list holds
        /// 96 rows: one header and 95 data rows.
        /// </summary>
        public static void Read_WP_Matl_Desc (List<GroupNoMatl> groupNoMatls) {
            // Clearing first makes repeated calls replace the table rather than extend it. Without
            // this step, a second call on the same list would leave 192 rows, with the header
            // appearing twice.
            groupNoMatls.Clear ();
            // The header row always sits at index 0. Its GroupNo "Gr #" is not a group number, so
            // code that parses GroupNo or matches rows against a group must skip this row.
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "Gr #", Matl = "Forgings             Castings             Plates" });
            // Data rows follow in ascending group order, and rows of the same group are adjacent,
            // so each group is one contiguous run. For example, "1.1" occupies indices 1 through
            // 5, since row index equals this line's position minus that of the header row.
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "1.1", Matl = "A 105                A 216 Gr. WCB        A 515 Gr. 70" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "1.1", Matl = "A 350 Gr. LF2        . . .                A 516 Gr. 70" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "1.1", Matl = ". . .                . . .                A 537 Cl. 1" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "1.1", Matl = "A 350 Gr. LF6 CI. 1  . . .                . . ." });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "1.1", Matl = "A 350 Gr. LF3        . . .                . . ." });
            // Group "1.2" continues directly from "1.1" and occupies indices 6 through 10. A
            // lookup that stops at the first change of GroupNo depends on this adjacency.
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "1.2", Matl = ". . .                A 216 Gr. WCC        . . ." });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "1.2", Matl = ". . .                A 352 Gr. LCC        . . ." });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "1.2", Matl = "A 350 Gr. LF6 Cl. 2  . . .                . . ." });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "1.2", Matl = ". . .                A 352 Gr. LC2        A 203 Gr. B" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "1.2", Matl = ". . .                A 352 Gr. LC3        A 203 Gr. E" });
            // Within a group, cells are filled independently, so one row may have only a casting
            // or only a plate while its neighbours fill other columns.
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "1.3", Matl = ". . .                A 352 Gr. LCB        A 515 Gr. 65" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "1.3", Matl = ". . .                . . .                A 516 Gr. 65" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "1.3", Matl = ". . .                . . .                A 203 Gr. A" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "1.3", Matl = ". . .                . . .                A 203 Gr. D" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "1.3", Matl = ". . .                A 217 Gr. WC1        . . ." });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "1.3", Matl = ". . .                A 352 Gr. LC1        . . ." });
            // The numbering has gaps: there are no rows for "1.6" or "1.8". A search for such a
            // group returns nothing, and callers must handle that empty result.
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "1.4", Matl = ". . .                . . .                A 515 Gr. 60" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "1.4", Matl = "A 350 Gr. LF1 Cl. 1  . . .                A 516 Gr. 60" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "1.5", Matl = "A 182 Gr. F1         . . .                A 204 Gr. A" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "1.5", Matl = ". . .                . . .                A 204 Gr. B" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "1.7", Matl = "A 182 Gr. F2         . . .                . . ." });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "1.7", Matl = ". . .                A 217 Gr. WC4        . . ." });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "1.7", Matl = ". . .                A 217 Gr. WC5        . . ." });
            // Group "1.9" is followed by "1.10" in list order, even though the two compare the
            // other way as strings.
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "1.9", Matl = ". . .                A 217 Gr. WC6        . . ." });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "1.9", Matl = "A 182 Gr. F11 CL.2   . . .                A 387 Gr. 11 Cl. 2" });
            // A single row can fill all three columns, which makes "1.10" a one-row group at index
            // 26.
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "1.10", Matl = "A 182 Gr. F22 Cl. 3  A 217 Gr. WC9        A 387 Gr. 22 Cl. 2" });
            // Groups "1.11" through "1.18" skip "1.12" and "1.16", so the same missing-group
            // handling applies here.
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "1.11", Matl = ". . .                . . .                A 204 Gr. C" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "1.13", Matl = "A 182 Gr. F5a        A 217 Gr. C5         . . ." });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "1.14", Matl = "A 182 Gr. F9         A 217 Gr. C12        . . ." });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "1.15", Matl = "A 182 Gr. F91        A 217 Gr. C12A       A 387 Gr. 91 Cl. 2" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "1.17", Matl = "A 182 Gr. F12 Cl. 2  . . .                . . ." });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "1.17", Matl = "A 182 Gr. F5         . . .                . . ." });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "1.18", Matl = "A 182 Gr. F92        . . .                . . ." });
            // The "2." groups begin here. Most of their rows carry both a forging and a plate
            // entry on the same line.
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "2.1", Matl = "A 182 Gr. F304       A 351 Gr. CF3        A 240 Gr. 304" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "2.1", Matl = "A 182 Gr. F304H      A 351 Gr. CF8        A 240 Gr. 304H" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "2.2", Matl = "A 182 Gr. F316       A 351 Gr. CF3M       A 240 Gr. 316" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "2.2", Matl = "A 182 Gr. F316H      A 351 Gr. CF8M       A 240 Gr. 316H" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "2.2", Matl = "A 182 Gr. F317       . . .                A 240 Gr. 317" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "2.2", Matl = ". . .                A 351 Gr. CG8M       . . ." });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "2.3", Matl = "A 182 Gr. F304L      . . .                A 240 Gr. 304L" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "2.3", Matl = "A 182 Gr. F316L      . . .                A 240 Gr. 316L" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "2.3", Matl = "A 182 Gr. F317L      . . .                . . ." });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "2.4", Matl = "A 182 Gr. F321       . . .                A 240 Gr. 321" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "2.4", Matl = "A 182 Gr. F321H      . . .                A 240 Gr. 321H" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "2.5", Matl = "A 182 Gr. F347       . . .                A 240 Gr. 347" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "2.5", Matl = "A 182 Gr. F347H      . . .                A 240 Gr. 347H" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "2.5", Matl = "A 182 Gr. F348       . . .                A 240 Gr. 348" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "2.5", Matl = "A 182 Gr. F348H      . . .                A 240 Gr. 348H" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "2.6", Matl = ". . .                . . .                A 240 Gr. 309H" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "2.7", Matl = "A 182 Gr. F310       . . .                A 240 Gr. 310H" });
            // Group "2.8" has seven adjacent rows (indices 51 through 57), the longest run in the
            // "2." groups. A caller collecting all names for one group must gather every row of
            // the run, not only the first.
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "2.8", Matl = "A 182 Gr. F44        A 351 Gr. CK3MCuN    A 240 Gr. S31254" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "2.8", Matl = "A 182 Gr. F51        . . .                A 240 Gr. S31803" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "2.8", Matl = "A 182 Gr. F53        . . .                A 240 Gr. S32750" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "2.8", Matl = ". . .                A 351 Gr. CE8MN      . . ." });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "2.8", Matl = ". . .                A 995 Gr. CD4MCu     . . ." });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "2.8", Matl = ". . .                A 995 Gr. CD3MWCuN   . . ." });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "2.8", Matl = "A 182 Gr. F55        . . .                A 240 Gr. S32760" });
            // Group "2.9" is made up only of plate entries, so its first two columns hold ". . ."
            // placeholders and not blanks.
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "2.9", Matl = ". . .                . . .                A 240 Gr. 309S" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "2.9", Matl = ". . .                . . .                A 240 Gr. 310S" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "2.10", Matl = ". . .                A 351 Gr. CH8        . . ." });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "2.10", Matl = ". . .                A 351 Gr. CH20       . . ." });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "2.11", Matl = ". . .                A 351 Gr. CF8C       . . ." });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "2.12", Matl = ". . .                A 351 Gr. CK20       . . ." });
            // The "3." groups begin here, mostly with B-prefixed entries and empty casting
            // columns.
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "3.1", Matl = "B 462 Gr. N08020     . . .                B 463 Gr. N08020" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "3.2", Matl = "B 564 Gr. N02200     . . .                B 162 Gr. N02200" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "3.3", Matl = ". . .                . . .                B 162 Gr. N02201" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "3.4", Matl = "B 564 Gr. N04400     . . .                B 127 Gr. N04400" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "3.5", Matl = "B 564 Gr. N06600     . . .                B 168 Gr. N06600" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "3.6", Matl = "B 564 Gr. N08800     . . .                B 409 Gr. N08800" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "3.7", Matl = "B 462 Gr. N10665     . . .                B 333 Gr. N10665" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "3.7", Matl = "B 462 Gr. N10675     . . .                B 333 Gr. N10675" });
            // Group "3.8" spans eight rows (indices 72 through 79), the longest run in the table.
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "3.8", Matl = "B 462 Gr. N10276     . . .                B 575 Gr. N10276" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "3.8", Matl = "B 564 Gr. N06625     . . .                B 443 Gr. N06625" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "3.8", Matl = ". . .                . . .                B 333 Gr. N10001" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "3.8", Matl = ". . .                . . .                B 434 Gr. N10003" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "3.8", Matl = ". . .                . . .                B 575 Gr. N06455" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "3.8", Matl = "B 564 Gr. N08825     . . .                B 424 Gr. N08825" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "3.8", Matl = "B 462 Gr. N06022     . . .                B 575 Gr. N06022" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "3.8", Matl = "B 462 Gr. N06200     . . .                B 575 Gr. N06200" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "3.9", Matl = ". . .                . . .                B 435 Gr. N06002" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "3.9", Matl = "B 572 Gr. R30556     . . .                B 435 Gr. R30556" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "3.10", Matl = ". . .                . . .                B 599 Gr. N08700" });
            // This row's first column starts with "A" even though nearby rows in the "3." groups
            // start with "B". Consumers see each column exactly as written here.
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "3.11", Matl = "A 479 Gr. N08904     . . .                A 240 Gr. N08904" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "3.12", Matl = ". . .                . . .                B 620 Gr. N08320" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "3.12", Matl = ". . .                . . .                B 582 Gr. N06985" });
            // This row fills all three columns inside a group whose other rows leave the middle
            // column empty.
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "3.12", Matl = "B 462 Gr. N08367     A 351 Gr. CN3MN      B 688 Gr. N08367" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "3.13", Matl = ". . .                . . .                B 582 Gr. N06975" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "3.13", Matl = "B 564 Gr. N08031     . . .                B 625 Gr. N08031" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "3.14", Matl = ". . .                . . .                B 582 Gr. N06007" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "3.14", Matl = "B 462 Gr. N06030     . . .                B 582 Gr. N06030" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "3.14", Matl = "B 462 Gr. N06035     . . .                B 575 Gr. N06035" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "3.15", Matl = "B 564 Gr. N08810     . . .                B 409 Gr. N08810" });
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "3.16", Matl = "B 511 Gr. N08330     . . .                B 536 Gr. N08330" });
            // Group "3.17" is a single row holding only a casting entry.
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "3.17", Matl = ". . .                A 351 Gr. CN7M       . . ." });
            // Last row, index 95. The table ends at "3.19" and has no "3.18" row, so the largest
            // group present is not always one step past its predecessor.
            groupNoMatls.Add (new GroupNoMatl () { GroupNo = "3.19", Matl = "B 564 Gr. N06230     . . .                B 435 Gr. N06230" });
        }
    }
}
