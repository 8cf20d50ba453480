namespace SPDFViewer
{
    /// <summary>
    /// Each value has an explicit number, so reordering members does not change any status's
    /// number.
    /// </summary>
    public enum DBStatuses
    {
        NotApplicable = 0, //	default value, if .di5 db file is not specified via AnalysisParameters
        NotExists = 1, //	.db file not exists
        BeingCreatedbyMe = 2, //	Should create .di5 db file from daCommon Creator database
        BeingUpdatedbyMe = 3, //	Should create .di5 db file gateway from daCommon update .di5 db file	
        BeingUpdatedbyOther = 4, //	Should wait daCommon to create .di5 db file
        HasBeenUpdated = 5, //	.di5 db file has some records
        UnexpectedError = 6 //	Unexpected Error, should not reach this code...
    }
}
