/*
 * Reads and judges a binary license file for the program given at construction, keeping the
 * outcome in instance fields and in the shared static Company and LicensedTo.
 * CheckPGMStatus_Velvania1393694 is the entry point: it reads the configured file and records an
 * expired license ID in the current user's registry. If that file is not valid, it tries the
 * newest matching .LIC file in the same folder. ReadLicenseFile checks an ID embedded in the file,
 * decodes a date, a licensee text and feature flags, and asks EXPGet_Velvania1393694 whether the
 * ID was marked expired, which turns it into Forged. Log appends each outcome to log.txt beside
 * the last file read.
 */
using RalleTro.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RalleTro.Tools
{
    public class MyLicense
    {
        /// <summary>
        /// Company is process-wide: every instance reads the same static backing value, which
        /// ReadLicenseFile and SetNotLicenseFile overwrite.
        /// </summary>
        public static Companies Company { get => company; }
        public static void SetCompany(Companies _company) { company = _company; }

        public string ThisVer = "";
        public string LatestVer = "";

        /// <summary>
        /// Remembers the last path ReadLicenseFile was called with, even when the read failed; Log
        /// writes its file beside this path.
        /// </summary>
        private string licfilepath = "";

        /// <summary>
        /// Persists between reads on one instance: the ID-mismatch and short-file paths leave it
        /// unchanged, while the date failures set it back to NotLicenseFile before calling
        /// SetNotLicenseFile.
        /// </summary>
        public LicenseStatuses LicenseStatus = LicenseStatuses.NotLicenseFile;
        public string License_ID = "";
        /// <summary>
        /// Holds the feature numbers 1 to 4 that the file enables, rebuilt from empty on every
        /// ReadLicenseFile call.
        /// </summary>
        public List<int> Licensed_Items = new System.Collections.Generic.List<int>();

        private MyPrograms myProgram;

        private static Companies company { get; set; } = Companies.NONE;
        public static string PRJ_NAME { get; set; } = "TBD";
        public static string LicensedTo { get; set; } = "None";

        public MyLicense(MyPrograms _myProgram)
        {
            myProgram = _myProgram;
        }

        /// <summary>
        /// Results come back through the ref parameters as well as the instance fields; on a
        /// successful read errmsg is only written when the license has expired.
        /// </summary>
        public void ReadLicenseFile(string pgmVer, string sFilename, ref string license_Ver, ref string licensedTo, ref string exDate, ref string license_ID, ref string errmsg)
        {
            licfilepath = sFilename;

            // Element 0 is never filled: the loop reads 253 16-bit values into indexes 1 to 253,
            // and the later code refers to those indexes directly.
            short[] num = new short[254];

            // Opening throws if the file is missing; CheckPGMStatus_Velvania1393694 only passes
            // paths it has just checked for or listed from the folder.
            BinaryReader oBR = new BinaryReader(new FileStream(sFilename, FileMode.Open));

            Licensed_Items.Clear();

            // The code returned by Right(2) selects which pair of slots must hold the ID; three
            // codes are mapped to the longer names that the switch below matches.
            string pgmName = pgmVer.Right(2);
            if (pgmName == "EC") pgmName = "GARNEMEX"; // 24-05-02 Add
            if (pgmName == "TE") pgmName = "HTE"; // 24-05-05 Add
            if (pgmName == "GC") pgmName = "SGC"; // 24-05-07 Add

            // A file shorter than 506 bytes makes ReadInt16 throw, which closes the reader and
            // reports the file as not a license.
            for (int i = 1; i < num.Length; i++)
            {
                try
                {
                    num[i] = oBR.ReadInt16();
                }
                catch (Exception)
                {
                    oBR.Close();
                    SetNotLicenseFile(sFilename, ref license_ID, ref errmsg);
                    return;
                }
            }

            oBR.Close();

            // Each check value is the integer average of four raw values, computed before any
            // decoding; raw values 10, 20, 30 and 41 sum to 101, and 101 / 4 truncates to 25.
            int license_id1 = (num[5] + num[35] + num[89] + num[192]) / 4;
            int license_id2 = (num[12] + num[31] + num[79] + num[181]) / 4;

            bool idMismatch;
            // Each program compares the two check values with its own pair of consecutive slots;
            // codes not listed use slots 99 and 100.
            switch (pgmName)
            {
                case "SK":
                    idMismatch = num[91] != license_id1 || num[92] != license_id2;
                    break;

                case "GARNEMEX":
                    idMismatch = num[92] != license_id1 || num[93] != license_id2;
                    break;

                case "HW":
                    idMismatch = num[93] != license_id1 || num[94] != license_id2;
                    break;

                case "HTE":
                    idMismatch = num[94] != license_id1 || num[95] != license_id2;
                    break;

                case "SGC":
                    idMismatch = num[95] != license_id1 || num[96] != license_id2;
                    break;

                default:
                    idMismatch = num[99] != license_id1 || num[100] != license_id2;
                    break;
            }

            // errmsg is cleared first so that SetNotLicenseFile can fill in its standard message.
            if (idMismatch)
            {
                errmsg = "";
                SetNotLicenseFile(sFilename, ref license_ID, ref errmsg);
                return;
            }

            // Every raw value is reduced by integer division, after subtracting 34 at odd indexes
            // and adding it at even ones; 954 at an odd index gives (954 - 34) / 92 = 10.
            for (int ii = 1; ii < num.Length; ii++)
            {
                if ((ii % 2) == 1)
                {
                    num[ii] = (short)((num[ii] - 34) / 92);
                }
                else
                {
                    num[ii] = (short)((num[ii] + 34) / 92);
                }
            }

            // Builds a yyyy-MM-dd shaped string from four decoded values, with indexes 5 and 12
            // forming the year, and only continues when IsDataTime accepts it.
            string data_ex = num[5].ToString("00") + num[12].ToString("00") + "-" + num[25].ToString("00") + "-" + num[78].ToString("00");
            if (data_ex.IsDataTime())
            {
                string[] s1 = data_ex.Split2("-");
                DateTime ll = new DateTime(s1[0].ToInt32(), s1[1].ToInt32(), s1[2].ToInt32());
                exDate = ll.ToString("yyyy-MM-dd");

                // A license that expires more than 400 days from now is rejected as not a license
                // file.
                if ((ll - DateTime.Now).Days > 400)
                {
                    LicenseStatus = LicenseStatuses.NotLicenseFile;
                    errmsg = "";
                    SetNotLicenseFile(sFilename, ref license_ID, ref errmsg);
                    return;
                }
            }
            else
            {
                LicenseStatus = LicenseStatuses.NotLicenseFile;
                errmsg = "";
                SetNotLicenseFile(sFilename, ref license_ID, ref errmsg);
                return;
            }

            // Decoded values 101 to 168 are read as characters, giving a 68-character text from
            // which Left and Mid take the licensee name, a version and the ID at fixed offsets.
            string license_info = "";
            for (int ii = 101; ii <= 168; ii++)
            {
                license_info += ((char)num[ii]).ToString();
            }

            licensedTo = license_info.Left(20).Trim();
            // A recognised licensee name sets the shared company value; any other name falls
            // through to STD.
            switch (licensedTo)
            {
                case "SK E&C Co. Ltd.":
                    company = Companies.SK;
                    break;
                case "GARNEMEX":
                    company = Companies.GARNEMEX;
                    break;
                case "SELTATOR":
                    company = Companies.SELTATOR;
                    break;
                case "HI-TECH ENG":
                    company = Companies.CYDENIX;
                    break;
                case "SGC eTEC E&C":
                    company = Companies.SGC;
                    break;
                case "Privalor":
                    company = Companies.PRIVALOR;
                    break;
                default:
                    company = Companies.STD;
                    break;
            }
            LicensedTo = licensedTo;
            license_Ver = license_info.Mid(21, 15).Trim();
            license_ID = license_info.Mid(36, 33).Trim();
            License_ID = license_ID;

            // The version taken from the text above is replaced by the characters at decoded
            // indexes 239 to 253.
            license_Ver = "";
            for (int ii = 239; ii <= 253; ii++)
            {
                license_Ver += ((char)num[ii]).ToString();
            }

            license_Ver = license_Ver.Trim();

            // exDate was always set by the date check, because every path that fails that check
            // has already returned.
            TimeSpan tSpan = Convert.ToDateTime(exDate) - DateTime.Now;

            // Days truncates toward zero, so the span stays above -1 until a full day past the
            // expiry date's midnight, and the license still counts on its expiry day.
            if (tSpan.Days < 0)
            {
                // License has been expired.
                LicenseStatus = LicenseStatuses.Expired;
                errmsg = sFilename + ", has been expired as of " + exDate + ".";
            }
            else
            {
                // to check Expiration by Registry
                bool expired = false;
                // expired stays false when the registry key is missing, because
                // EXPGet_Velvania1393694 then leaves it untouched.
                EXPGet_Velvania1393694(ref expired, license_ID);
                if (expired)
                {
                    LicenseStatus = LicenseStatuses.Forged;
                }
                else
                {
                    LicenseStatus = LicenseStatuses.Valid;
                }
            }

            // Files that expire before the fixed cutoff enable all four items; later files enable
            // item n only when decoded value n is at least 50.
            if (Convert.ToDateTime(exDate) < Convert.ToDateTime("2022-01-01"))
            {
                // old license file. All program is ok
                Licensed_Items.Add(1);
                Licensed_Items.Add(2);
                Licensed_Items.Add(3);
                Licensed_Items.Add(4);
            }
            else
            {
                if (num[1] >= 50) Licensed_Items.Add(1);
                if (num[2] >= 50) Licensed_Items.Add(2);
                if (num[3] >= 50) Licensed_Items.Add(3);
                if (num[4] >= 50) Licensed_Items.Add(4);
            }
        }

        /// <summary>
        /// Only acts while LicenseStatus is NotLicenseFile: it resets the shared company to NONE,
        /// clears the ID, and supplies a default message unless the caller already set one.
        /// </summary>
        private void SetNotLicenseFile(string sFilename, ref string license_ID, ref string errmsg)
        {
            if (LicenseStatus == LicenseStatuses.NotLicenseFile)
            {
                company = Companies.NONE;
                if (errmsg == "") errmsg = sFilename + ", is not valid license file.\rPlease contact admin for S-Gen.";
                license_ID = "";
            }
        }

        public Companies Licensed_TO()
        {
            return Companies.STD;
        }

        /// <summary>
        /// Stores EXPIRED as a value named after the ID under a per-user registry key, creating the
        /// key if needed; later reads of that ID turn out Forged.
        /// </summary>
        public void EXPSave_Velvania1393694(string license_ID)
        {
            string registLocation = @"SOFTWARE\Velvania1393694";
            Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(registLocation);
            rk.SetValue(license_ID, "EXPIRED");
            rk.Close();
        }

        /// <summary>
        /// Leaves expired untouched when the key does not exist; otherwise a missing value, or any
        /// text other than EXPIRED in any letter case, gives false.
        /// </summary>
        public void EXPGet_Velvania1393694(ref bool expired, string license_ID)
        {
            string registLocation = @"SOFTWARE\Velvania1393694";
            Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(registLocation);
            if (rk != null)
            {
                string v = (string)rk.GetValue(license_ID);
                if (v != null && v.ToUpper() == "EXPIRED")
                {
                    expired = true;
                }
                else
                {
                    expired = false;
                }
                rk.Close();
            }
        }

        /// <summary>
        /// Returns Valid as soon as a scanned candidate passes and points lICENSE_PATH at it;
        /// otherwise it returns the configured file's status, or NotLicenseFile when that file is
        /// absent.
        /// </summary>
        public LicenseStatuses CheckPGMStatus_Velvania1393694(string pgmVer, ref string lICENSE_PATH)
        {
            LicenseStatuses lReadLicenseFileStatus = LicenseStatuses.NotLicenseFile;

            string license_Ver = "";
            string licensedTo = "";
            string exDate = "";
            string license_ID = "";
            string tempstr = "";
            bool expired = false;

            // An empty or missing path skips straight to the folder scan, which itself also needs
            // a non-empty path.
            if (lICENSE_PATH != "" && File.Exists(lICENSE_PATH))
            {
                ReadLicenseFile(pgmVer, lICENSE_PATH, ref license_Ver, ref licensedTo, ref exDate, ref license_ID, ref tempstr);

                lReadLicenseFileStatus = LicenseStatus;

                // An expired license has its ID recorded so the same file reads as Forged on later
                // runs; Forged and NotLicenseFile fall through to the folder scan.
                if (lReadLicenseFileStatus == LicenseStatuses.Expired) EXPSave_Velvania1393694(license_ID);
                else if (lReadLicenseFileStatus == LicenseStatuses.Valid)
                {
                    Log();
                    return lReadLicenseFileStatus;
                }
            }
            else
            {
                lReadLicenseFileStatus = LicenseStatuses.NotLicenseFile;
            }

            // to check a new license file in the license folder
            if (lICENSE_PATH != "")
            {
                string licPath = Path.GetDirectoryName(lICENSE_PATH);
                if (licPath != "" && Directory.Exists(licPath))
                {
                    DirectoryInfo diPath = new DirectoryInfo(licPath);
                    // A candidate must end in .LIC, and after one fixed text is replaced by STD
                    // and underscores and spaces are removed, its name must start with the current
                    // company, which is NONE after a rejected first read; only the most recently
                    // written candidate is tried.
                    FileInfo newFile = diPath.GetFiles()
                        .Where(r => r.ToString().ToUpper().EndsWith(".LIC") && Path.GetFileNameWithoutExtension(r.ToString()).Replace("Obremex Friends", "STD").Replace("_", "").Replace(" ", "").StartsWith(company.ToString()))
                        .OrderByDescending(f => f.LastWriteTime)
                        .FirstOrDefault();

                    if (newFile != null)
                    {
                        tempstr = "";
                        ReadLicenseFile(pgmVer, Path.Combine(licPath, newFile.ToString()), ref license_Ver, ref licensedTo, ref exDate, ref license_ID, ref tempstr);
                        // A scanned file is accepted only when the read left no message and
                        // produced an ID that the registry has not marked expired; LicenseStatus
                        // itself is not consulted here.
                        if (tempstr == "")
                        {
                            if (license_ID != "")
                            {
                                EXPGet_Velvania1393694(ref expired, license_ID);
                                if (!expired)
                                {
                                    lReadLicenseFileStatus = LicenseStatuses.Valid;
                                    lICENSE_PATH = Path.Combine(licPath, newFile.ToString());
                                    Log();
                                    return lReadLicenseFileStatus;
                                }
                            }
                        }
                    }
                }
            }

            string licPath2 = "";
            if (Directory.Exists(licPath2))
            {
                DirectoryInfo diPath = new DirectoryInfo(licPath2);
                FileInfo newFile = diPath.GetFiles()
                    .Where(r => r.ToString().ToUpper().EndsWith(".LIC"))
                    .OrderByDescending(f => f.LastWriteTime)
                    .FirstOrDefault();

                if (newFile != null)
                {
                    tempstr = "";
                    ReadLicenseFile(pgmVer, Path.Combine(licPath2, newFile.ToString()), ref license_Ver, ref licensedTo, ref exDate, ref license_ID, ref tempstr);
                    if (tempstr == "")
                    {
                        if (license_ID != "")
                        {
                            EXPGet_Velvania1393694(ref expired, license_ID);
                            if (!expired)
                            {
                                lReadLicenseFileStatus = LicenseStatuses.Valid;
                                lICENSE_PATH = Path.Combine(licPath2, newFile.ToString());
                                Log();
                                return lReadLicenseFileStatus;
                            }
                        }
                    }
                }
            }

            // Every outcome is logged, failures included, provided the last file read still
            // exists.
            Log();
            return lReadLicenseFileStatus;
        }

        public void Log()
        {
            // licfilepath holds the last path ReadLicenseFile saw, so nothing is logged before the
            // first read.
            if (!File.Exists(licfilepath)) return;

            string folderPath = Path.GetDirectoryName(licfilepath);
            string logPath = Path.Combine(folderPath, "log.txt");

            // File.AppendText creates log.txt when it is absent and appends to it otherwise.
            using (StreamWriter w = File.AppendText(logPath))
            {
                w.Write("\r\nLog Entry : ");
                w.WriteLine($"{DateTime.Now.ToLongTimeString()} {DateTime.Now.ToLongDateString()}");
                w.WriteLine("Licensed Program :" + myProgram.ToString());
                w.WriteLine("License File Path :" + licfilepath);
                w.WriteLine("License File ID :" + License_ID);
                w.WriteLine("License Status :" + LicenseStatus.ToString());
                w.WriteLine("-------------------------------");
            }
        }
    }
}
