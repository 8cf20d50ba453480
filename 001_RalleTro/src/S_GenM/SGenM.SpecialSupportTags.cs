/*
 * Splits combined support rows in REF_REST_TBLs into two rows and retypes both. Usually the
 * original gets a ':PART-1' tag suffix and a new row gets ':PART-2'. A fixed series of passes
 * runs, and each pass picks rows by one REST_TYPE value. New rows go into the shared _newData
 * buffer and are appended only after each loop, because adding to the list while the Where query
 * enumerates it would throw. No type assigned in any pass equals a later pass's filter value, so
 * each row is split at most once per call. The 114 pass also parses the tag to get a size and a
 * length, while the 514, 1314 and 1309 passes pick types from tag text and NorthDir.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalleTro.S_GenM
{
    public partial class SGenM
    {
        /// <summary>
        /// _dUM_UNIT_L is the length unit text. In the 114 pass, any value containing "IN" switches
        /// to inch lengths, and the unit is appended after the number in REST_D_LEN. The method
        /// changes REF_REST_TBLs in place and returns nothing.
        /// </summary>
        public void Support_Split_Tags_For_Special_M(string _dUM_UNIT_L)
        {
            // i and k are scan positions shared by several loops of the 114 pass. Each is assigned
            // before it is read for a row, so values left from the previous row do not leak.
            int i = 0;
            int k=0;
            // Key:value pairs of three-digit codes used by the 114 pass. The pass finds "key:" and
            // reads the three characters after the colon. For example, a PSize result of "015"
            // matches "015:013" and yields "013". Keys are always followed by ':' and values by
            // ',' or the end, so a "key:" search cannot land on a value.
            string llg = "009:008,011:009,013:011,015:013,017:015,019:015,021:017,023:017,025:019,027:019,029:021,033:023,035:023,037:025,039:025,041:027,043:027,044:029,045:029,046:033,047:033,048:033,049:033,050:035,051:035,052:037,053:037,054:039,055:039,056:041,057:041,058:043,059:043,060:044,061:044,062:045,063:045";
            // Letter-to-length pairs for the 114 pass. The trailing comma lets the comma scan stop
            // for the last entry, Y, whose value would otherwise never be read.
            string Ll = "A:300,B:400,C:500,D:600,E:700,F:800,G:900,H:1000,J:1100,K:1200,L:1300,M:1400,N:1500,P:1600,R:1700,S:1800,T:1900,U:2000,V:2100,W:2200,X:2300,Y:2500,";
            // One buffer is reused by every pass and cleared between passes, so rows added by one
            // pass are never re-added by the next.
            List<REF_REST_TBL> _newData = new List<REF_REST_TBL>();

            //108 FSID Rest 2024-03-26
            foreach (REF_REST_TBL _rest in REF_REST_TBLs.Where(r => r.REST_TYPE == 108))
            {
                // The 108 pass: a new ':PART-2' row of type 8 copies only tag, node and VHH. The
                // original becomes ':PART-1' with type -1.
                _newData.Add(new REF_REST_TBL
                {
                    REST_TAG = _rest.REST_TAG + ":PART-2",
                    REST_NODE = _rest.REST_NODE,
                    REST_TYPE = 8,
                    REST_VHH = _rest.REST_VHH
                });
                _rest.REST_TAG = _rest.REST_TAG + ":PART-1";
                _rest.REST_TYPE = -1;
            }
            // Appending after the loop is required: the Where query enumerates REF_REST_TBLs
            // lazily, and adding to the list mid-loop would throw InvalidOperationException.
            REF_REST_TBLs.AddRange(_newData);
            _newData.Clear();

            //114 FS on TIE, CTIE
            foreach (REF_REST_TBL _rest in REF_REST_TBLs.Where(r => r.REST_TYPE == 114))
            {
                bool _add = true,_append=false;
                string _dAPPENDtYP = "";
                // Read once here and reused in the inch-conversion test after the length is known;
                // the field is not changed in between.
                int _dBYUSER = _rest.REST_D_BYUSER;
                string _dPSIZE2 = "";
                string _dTyPE = "";
                string _dPSIZE = "";
                double _length = 0;
                bool _has_appender = false;
                // The tag is split on '-'. The segment count decides where the size comes from:
                // four segments use segment 3, and otherwise the size comes from the trailing
                // digits of segment 1.
                string[] _dTAGnmE = _rest.REST_TAG.Split2("-");
                // Too few segments to parse: the row becomes a simple type 14, and its size,
                // length, CLA and BYUSER fields are cleared.
                if (_dTAGnmE.Count() < 3)
                {
                    _add = false;
                    _rest.REST_TYPE = 14;  // Convert this member to simple member
                    _rest.REST_D_PSIZE = null; _rest.REST_D_PSIZE2 = null;
                    _rest.REST_D_LEN = null; _rest.REST_D_CLA = 0;
                    _rest.REST_D_BYUSER = 0;
                    continue;
                }
                // Exactly four segments: PSize of segment 3 is the size. A "-1" result turns the
                // row into type 15 when EL_PRITERO.IsZUp is true, else 14, with its other fields
                // left untouched.
                if (_dTAGnmE.Count() == 4)
                {
                    _dPSIZE = _dTAGnmE[3].PSize();
                    if (_dPSIZE == "-1")
                    {
                        _add = false;
                        _rest.REST_TYPE = EL_PRITERO.IsZUp? 15:14;  // Convert this member to simple member
                        continue;
                    }
                }
                else
                {
                    // The scan runs backwards from the second-to-last character and stops at the
                    // last non-digit; the digits after it are passed to PSize. For example,
                    // "TL015" reaches 'L' at position 2 and takes "015". Position 1 is never
                    // tested, so a segment that is a letter followed only by digits from position
                    // 2 on yields nothing.
                    for (i = _dTAGnmE[1].Length - 1; i > 0; i--)
                    {
                        if (!_dTAGnmE[1].Mid(i, 1).IsNumeric())
                        {
                            _dPSIZE2 = _dTAGnmE[1].Right(_dTAGnmE[1].Length - i).PSize();
                            break;
                        }
                    }
                    // No non-digit was found after position 1, so there is nothing to map and the
                    // row is turned into a simple member.
                    if (_dPSIZE2 == "")
                    {
                        _add = false;
                        _rest.REST_TYPE = EL_PRITERO.IsZUp ? 15 : 14; // Convert this member to simple member
                        continue;
                    }
                    // The lookup key includes the colon so that only keys match. With no match,
                    // the row is turned into a simple member. With a match at k, the value is the
                    // three characters after "key:".
                    k = llg.InStr(_dPSIZE2 + ":");
                    if (k == 0)
                    {
                        _add = false;
                        _rest.REST_TYPE = EL_PRITERO.IsZUp ? 15 : 14;  // Convert this member to simple member
                        continue;
                    }
                    _dPSIZE = llg.Mid(k + 4, 3);
                }
                // Rows with REST_D_BYUSER == 1 and a tag starting with TL or CTL get fixed lengths
                // of 250 or 350. For inch units these are stored already converted (250/25.4 and
                // 350/25.4), which is why the later division skips them.
                if (_rest.REST_D_BYUSER == 1 && _rest.REST_TAG.StartsWith("TL"))
                {
                    if (_dUM_UNIT_L.InStr("IN") > 0) _length = 9.84251968503937; else _length = 250;
                }
                else if(_rest.REST_D_BYUSER == 1 && _rest.REST_TAG.StartsWith("CTL"))
                {
                    if (_dUM_UNIT_L.InStr("IN") > 0) _length = 13.779527559055119; else _length = 350;
                }
                else
                {
                    // Segment 2 starts with a letter: the length is the text after "letter:" in
                    // Ll, up to the next comma. For example, "C..." finds "C:" and yields 500.
                    if (!_dTAGnmE[2].Left(1).IsNumeric())
                    {
                        _dTyPE = _dTAGnmE[2].Left(1);
                        k = Ll.InStr(_dTyPE + ":");
                        i = k + 2;
                        while (i <= Ll.Length)
                        {
                            if (Ll.Mid(i, 1) == ",")
                            {
                                _length = Ll.Mid(k + 2, i - k - 2).ToDouble();
                                break;
                            }
                            i++;
                        }
                    }
                    else
                    {
                        // Segment 2 starts with a digit: each digit at position 2 or later resets
                        // the length to the prefix through that position, so the last digit wins.
                        // "150G" gives 150 and sets _has_appender. "1G" leaves the length at 0.
                        i = 2;
                        while (i <= _dTAGnmE[2].Length)
                        {
                            if (_dTAGnmE[2].Mid(i, 1).IsNumeric())
                            {
                                _length = _dTAGnmE[2].Left(i).ToDouble();
                                _has_appender=true;
                            }
                            
                            i++;
                        }
                    }
                }
                // Nothing was parsed, so the row only becomes type 14; its size and length fields
                // keep their old values.
                if (_length == 0) 
                { 
                    _add = false; 
                    _rest.REST_TYPE = 14;
                }
                else
                {
                    // Parsed lengths are divided by 25.4 for inch units. For example, "150G" with
                    // an IN unit stores about 5.906. The TL/CTL user defaults are excluded because
                    // they are already in inches.
                    if (_dUM_UNIT_L.InStr("IN") > 0 && !(_dBYUSER == 1 && (_rest.REST_TAG.StartsWith("TL") || _rest.REST_TAG.StartsWith("CTL"))))
                    {
                        _length /= 25.4;
                    }
                    if (_add)
                    {
                        _append = false;
                        // The appender letter is the last character of segment 2 in two cases. One
                        // is when digits were parsed and that character is not a digit, as in
                        // "150G". The other is when segment 2 has exactly two characters, as in
                        // "CG".
                        if(_has_appender && _dTAGnmE[2].Right(1).IsNumeric() == false)
                        {
                            _dAPPENDtYP = _dTAGnmE[2].Right(1);
                        }
                        else
                        {
                            if (_dTAGnmE[2].Length == 2)
                            {
                                _dAPPENDtYP = _dTAGnmE[2].Right(1);
                            }
                        }
                        // Only G, S, A, W or U split the row; any other letter, or none, just
                        // retypes it below.
                        switch (_dAPPENDtYP)
                        {
                            case "G":
                            case "S":
                            case "A":
                            case "W":
                            case "U":
                                _append = true;
                                break;
                            default:
                                break;
                        }

                        if (_append)
                        {
                            _newData.Add(new REF_REST_TBL
                            {
                                REST_TAG = _rest.REST_TAG + ":PART-2",
                                REST_NODE = _rest.REST_NODE,
                                REST_VHH = _rest.REST_VHH
                            });
                            var _newDataItem = _newData.Last();
                            // The ':PART-2' row's type follows the appender, and only tag, node
                            // and VHH are copied from the original.
                            switch (_dAPPENDtYP)
                            {
                                case "U":
                                    _newDataItem.REST_TYPE = -8;
                                    break;
                                case "G":
                                    _newDataItem.REST_TYPE =  8;//Simple Location Bracing
                                    break;
                                case "S":
                                    _newDataItem.REST_TYPE = 9;
                                    break;
                                case "A":
                                    _newDataItem.REST_TYPE = -3;
                                    break;
                                case "W":
                                    _newDataItem.REST_TYPE = 1;
                                    break;
                            }
                            // The ':PART-1' suffix is added only when a row is appended. Unsplit
                            // rows keep their tag but still get the size and length values below.
                            _rest.REST_TAG = _rest.REST_TAG + ":PART-1";
                        }
                        _rest.REST_TYPE = 14;// Convert this member to simple member so that remaining rest types in the block be defined uniquely
                        // The same mapped size goes into both size fields. The length is stored as
                        // text: the number, a space, then _dUM_UNIT_L.
                        _rest.REST_D_PSIZE = _dPSIZE;       
                        _rest.REST_D_PSIZE2 = _dPSIZE;
                        _rest.REST_D_LEN = _length.ToString() + " " + _dUM_UNIT_L;
                        _rest.REST_D_CLA = 0;
                    }
                }
            }
            REF_REST_TBLs.AddRange(_newData);
            _newData.Clear();

            //-908.GSH/HGS/HGA/HGW/GGA/GGW/GGU/GHU
            foreach (REF_REST_TBL _rest in REF_REST_TBLs.Where(r => r.REST_TYPE == -908))
            {
                // The -908 pass: segment 2 is the type letter, defaulting to G when absent, and
                // the first character of segment 1 is checked for G or H. S becomes 9, A becomes
                // -3, and anything else becomes 8. For example, "P-H1-S" becomes 9 and gets a -109
                // ':PART-2' row.
                string[] _dTAGnmE = _rest.REST_TAG.Split2("-");
                string _dTyp = "G";string _dFinch="";
                if (_dTAGnmE.Length > 2) _dTyp = _dTAGnmE[2];
                if(_dTAGnmE.Length > 1) _dFinch = _dTAGnmE[1].Left(1);
                if (_dTyp == "S") _rest.REST_TYPE = 9; else if (_dTyp == "A") _rest.REST_TYPE = -3; else _rest.REST_TYPE = 8;
                // Only G or H in segment 1 combined with type G or S adds a row. Unlike the other
                // passes, the new row also copies REST_MU.
                if( (_dFinch=="G" || _dFinch=="H") && (_dTyp == "G" || _dTyp == "S"))
                {
                    _newData.Add(new REF_REST_TBL
                    {
                        REST_TAG = _rest.REST_TAG + ":PART-2",
                        REST_NODE = _rest.REST_NODE,
                        REST_TYPE = _dTyp == "G" ? -108 : -109,
                        REST_MU = _rest.REST_MU,
                        REST_VHH = _rest.REST_VHH
                    });
                    _rest.REST_TAG = _rest.REST_TAG + ":PART-1";
                }
            }
            REF_REST_TBLs.AddRange(_newData);
            _newData.Clear();

            //814 Bracing
            foreach (REF_REST_TBL _rest in REF_REST_TBLs.Where(r => r.REST_TYPE == -814))
            {
                // The new row carries -114 in both REST_TYPE and REST_TYPE_BACKUP.
                _newData.Add(new REF_REST_TBL
                {
                    REST_TAG = _rest.REST_TAG + ":PART-2",
                    REST_NODE = _rest.REST_NODE,
                    REST_TYPE = -114,REST_TYPE_BACKUP = -114,
                    REST_VHH = _rest.REST_VHH
                });
                _rest.REST_TAG = _rest.REST_TAG + ":PART-1";
                _rest.REST_TYPE = 8;// MWGN Simple Location Bracing
            }
            REF_REST_TBLs.AddRange(_newData);
            _newData.Clear();

            //93 Strengthening
            foreach (REF_REST_TBL _rest in REF_REST_TBLs.Where(r => r.REST_TYPE == 93))
            {
                // As in the -814 pass, the new row's backup type is set to the same value as its
                // type.
                _newData.Add(new REF_REST_TBL
                {
                    REST_TAG = _rest.REST_TAG + ":PART-2",
                    REST_NODE = _rest.REST_NODE,
                    REST_TYPE = 9,REST_TYPE_BACKUP=9,
                    REST_VHH = _rest.REST_VHH
                });
                _rest.REST_TAG = _rest.REST_TAG + ":PART-1";
                _rest.REST_TYPE = 3;// MWGN Bracing Across 3
            }
            REF_REST_TBLs.AddRange(_newData);
            _newData.Clear();

            //214 Diaphgram
            foreach (REF_REST_TBL _rest in REF_REST_TBLs.Where(r => r.REST_TYPE == 214))
            {
                // The 214, 314 and 414 passes differ only in the new row's type: 1, 9 and 8
                // respectively. Each original becomes 14.
                _newData.Add(new REF_REST_TBL
                {
                    REST_TAG = _rest.REST_TAG + ":PART-2",
                    REST_NODE = _rest.REST_NODE,
                    REST_TYPE = 1,
                    REST_VHH = _rest.REST_VHH
                });
                _rest.REST_TAG = _rest.REST_TAG + ":PART-1";
                _rest.REST_TYPE = 14;// Change the current rest to simple type so that the idne can apply for next rest types for this rest
            }
            REF_REST_TBLs.AddRange(_newData);
            _newData.Clear();

            //314 Strut Wall
            foreach (REF_REST_TBL _rest in REF_REST_TBLs.Where(r => r.REST_TYPE == 314))
            {
                _newData.Add(new REF_REST_TBL
                {
                    REST_TAG = _rest.REST_TAG + ":PART-2",
                    REST_NODE = _rest.REST_NODE,
                    REST_TYPE = 9,
                    REST_VHH = _rest.REST_VHH
                });
                _rest.REST_TAG = _rest.REST_TAG + ":PART-1";
                _rest.REST_TYPE = 14;// Change the current rest to simple type so that the idne can apply for next rest types for this rest
            }
            REF_REST_TBLs.AddRange(_newData);
            _newData.Clear();

            //414 Strut Snow
            foreach (REF_REST_TBL _rest in REF_REST_TBLs.Where(r => r.REST_TYPE == 414))
            {
                _newData.Add(new REF_REST_TBL
                {
                    REST_TAG = _rest.REST_TAG + ":PART-2",
                    REST_NODE = _rest.REST_NODE,
                    REST_TYPE = 8,
                    REST_VHH = _rest.REST_VHH
                });
                _rest.REST_TAG = _rest.REST_TAG + ":PART-1";
                _rest.REST_TYPE = 14;// Change the current rest to simple type so that the idne can apply for next rest types for this rest
            }
            REF_REST_TBLs.AddRange(_newData);
            _newData.Clear();

            //514 Strut Earth
            foreach (REF_REST_TBL _rest in REF_REST_TBLs.Where(r => r.REST_TYPE == 514))
            {
                // The new row's type is set after it is added, so it is reached through Last().
                // That is the row just added, because _newData starts each pass empty.
                _newData.Add(new REF_REST_TBL
                {
                    REST_TAG = _rest.REST_TAG + ":PART-2",
                    REST_NODE = _rest.REST_NODE,
                    REST_VHH = _rest.REST_VHH
                });
                // EWNS is tested first because such a tag also contains both EW and NS and would
                // otherwise fall into the NorthDir branches. && binds tighter than ||, so each
                // branch reads as (-X with one axis) or (-Z with the other). Any other NorthDir,
                // or a tag with neither axis, gives 14.
                if (_rest.REST_TAG.Contains("EWNS"))
                {  
                    _newData.Last().REST_TYPE = -2;
                }
                else if (NorthDir == "-X" && _rest.REST_TAG.Contains("EW") ||
                    (NorthDir == "-Z" && _rest.REST_TAG.Contains("NS")))
                {
                    _newData.Last().REST_TYPE = 4;
                }
                else if (NorthDir == "-X" && _rest.REST_TAG.Contains("NS") ||
                    (NorthDir == "-Z" && _rest.REST_TAG.Contains("EW") ))
                {
                    _newData.Last().REST_TYPE = 2;
                }
                else
                {
                    _newData.Last().REST_TYPE = 14;
                }
                _rest.REST_TAG = _rest.REST_TAG + ":PART-1";
                _rest.REST_TYPE = 14;// Change the current rest to simple type so that the idne can apply for next rest types for this rest
            }
            REF_REST_TBLs.AddRange(_newData);
            _newData.Clear();

            //814 Bracing
            foreach (REF_REST_TBL _rest in REF_REST_TBLs.Where(r => r.REST_TYPE == 814))
            {
                // The 814, 914, 714, 1014 and 1114 passes share one shape: a ':PART-2' row typed
                // 8, 9, -3, -9 and -8 respectively, with the original becoming 14.
                _newData.Add(new REF_REST_TBL
                {
                    REST_TAG = _rest.REST_TAG + ":PART-2",
                    REST_NODE = _rest.REST_NODE,
                    REST_VHH = _rest.REST_VHH,
                    REST_TYPE = 8
                });
                _rest.REST_TAG = _rest.REST_TAG + ":PART-1";
                _rest.REST_TYPE = 14;
            }
            REF_REST_TBLs.AddRange(_newData);
            _newData.Clear();

            //914 Strengthening
            foreach (REF_REST_TBL _rest in REF_REST_TBLs.Where(r => r.REST_TYPE == 914))
            {
                _newData.Add(new REF_REST_TBL
                {
                    REST_TAG = _rest.REST_TAG + ":PART-2",
                    REST_NODE = _rest.REST_NODE,
                    REST_VHH = _rest.REST_VHH,
                    REST_TYPE = 9
                });
                _rest.REST_TAG = _rest.REST_TAG + ":PART-1";
                _rest.REST_TYPE = 14;
            }
            REF_REST_TBLs.AddRange(_newData);
            _newData.Clear();

            //714 --> A*  Axial Force
            foreach (REF_REST_TBL _rest in REF_REST_TBLs.Where(r => r.REST_TYPE == 714))
            {
                _newData.Add(new REF_REST_TBL
                {
                    REST_TAG = _rest.REST_TAG + ":PART-2",
                    REST_NODE = _rest.REST_NODE,
                    REST_VHH = _rest.REST_VHH,
                    REST_TYPE = -3
                });
                _rest.REST_TAG = _rest.REST_TAG + ":PART-1";
                _rest.REST_TYPE = 14;
            }
            REF_REST_TBLs.AddRange(_newData);
            _newData.Clear();

            //1014 --> B*  ShearForce
            foreach (REF_REST_TBL _rest in REF_REST_TBLs.Where(r => r.REST_TYPE == 1014))
            {
                _newData.Add(new REF_REST_TBL
                {
                    REST_TAG = _rest.REST_TAG + ":PART-2",
                    REST_NODE = _rest.REST_NODE,
                    REST_VHH = _rest.REST_VHH,
                    REST_TYPE = -9
                });
                _rest.REST_TAG = _rest.REST_TAG + ":PART-1";
                _rest.REST_TYPE = 14;
            }
            REF_REST_TBLs.AddRange(_newData);
            _newData.Clear();

            //1114 --> L*  Bending in L-Axis
            foreach (REF_REST_TBL _rest in REF_REST_TBLs.Where(r => r.REST_TYPE == 1114))
            {
                _newData.Add(new REF_REST_TBL
                {
                    REST_TAG = _rest.REST_TAG + ":PART-2",
                    REST_NODE = _rest.REST_NODE,
                    REST_VHH = _rest.REST_VHH,
                    REST_TYPE = -8
                });
                _rest.REST_TAG = _rest.REST_TAG + ":PART-1";
                _rest.REST_TYPE = 14;
            }
            REF_REST_TBLs.AddRange(_newData);

            //1314 --> Z-SFalls either E-W or N-S
            foreach (REF_REST_TBL _rest in REF_REST_TBLs.Where(r => r.REST_TYPE == 1314))
            {
                // The 1314 pass retypes rows in place and adds none, which is why it needs no
                // buffer. It follows the 514 rules but matches the hyphenated "E-W" and "N-S", and
                // a tag with both gives -2.
                if(_rest.REST_TAG.Contains("E-W") && _rest.REST_TAG.Contains("N-S"))
                {
                    _rest.REST_TYPE = -2;// Both Clear Width & Length
                }
                else if (NorthDir == "-X" && _rest.REST_TAG.Contains("E-W") ||
                    (NorthDir == "-Z" && _rest.REST_TAG.Contains("N-S")))
                {
                    _rest.REST_TYPE = 4; // Clear width 
                }
                else if (NorthDir == "-X" && _rest.REST_TAG.Contains("N-S") ||
                    (NorthDir == "-Z" && _rest.REST_TAG.Contains("E-W")))
                {
                    _rest.REST_TYPE = 2; // Clear length
                }
                else
                {
                    _rest.REST_TYPE = 14;
                }    
            }

            //1308 --> < Support Falling>
            //------ 
            //        X
            //  o                     o
            //------                  -
            _newData.Clear();
            foreach (REF_REST_TBL _rest in REF_REST_TBLs.Where(r => r.REST_TYPE == 1308))
            {
                // The 1308 pass: the new row is type -1 with REST_GAP set to 0, and the original
                // becomes 8.
                _newData.Add(new REF_REST_TBL
                {
                    REST_TAG = _rest.REST_TAG + ":PART-2",
                    REST_NODE = _rest.REST_NODE,
                    REST_GAP = 0,
                    REST_VHH = _rest.REST_VHH,
                    REST_TYPE=-1
                });
                _rest.REST_TAG = _rest.REST_TAG + ":PART-1";
                _rest.REST_TYPE = 8;
            }
            REF_REST_TBLs.AddRange(_newData);

            //1309 --> <Stirrup>
            //------           -  -
            //                   |
            //                   |
            //                   |
            _newData.Clear();
            foreach (REF_REST_TBL _rest in REF_REST_TBLs.Where(r => r.REST_TYPE == 1309))
            {
                // The 1309 pass: the new row's type defaults to 2. It becomes 4 for NorthDir "-Z"
                // with "-A" or "-C" anywhere in the tag, or for "-X" with "-B" or "-D". For
                // example, "-Z" with tag "ST-C3" gives 4.
                int _dis = 2;
                if (NorthDir == "-Z" && (_rest.REST_TAG.Contains("-A")||_rest.REST_TAG.Contains("-C")) )
                {
                    _dis =4;
                }
                else if (NorthDir == "-X" && (_rest.REST_TAG.Contains("-B") || _rest.REST_TAG.Contains("-D")))
                {
                    _dis = 4;
                }
                _newData.Add(new REF_REST_TBL
                {
                    REST_TAG = _rest.REST_TAG + ":PART-2",
                    REST_NODE = _rest.REST_NODE,
                    REST_VHH = _rest.REST_VHH,
                    REST_TYPE = _dis
                });
                _rest.REST_TAG = _rest.REST_TAG + ":PART-1";
                // The original becomes type 3, and its gap is zeroed to match the new row, which
                // is created without one.
                _rest.REST_TYPE = 3;
                _rest.REST_GAP = 0;
            }
            REF_REST_TBLs.AddRange(_newData);

            //-909 HSS Bracing
            //------           -  -
            //                   |
            //                   |
            //                   |
            _newData.Clear();
            foreach (REF_REST_TBL _rest in REF_REST_TBLs.Where(r => r.REST_TYPE == -909))
            {
                // The -909 pass reverses the suffixes: the new row is ':PART-1' with type 9, and
                // the original becomes ':PART-2' with type -109.
                _newData.Add(new REF_REST_TBL
                {
                    REST_TAG = _rest.REST_TAG + ":PART-1",
                    REST_NODE = _rest.REST_NODE,
                    REST_TYPE = 9,
                    REST_VHH = _rest.REST_VHH
                });
                _rest.REST_TAG = _rest.REST_TAG + ":PART-2";
                _rest.REST_TYPE = -109;
            }
            REF_REST_TBLs.AddRange(_newData);

        }
        
    }
}
