namespace foam_cswrapper
{
    /// <summary>
    /// Type of a data unit element, as the native library reports it. FoamTypeInvalid ends an
    /// element walk; a member that holds a sub unit has the type FoamTypeStruct.
    /// </summary>
    public enum FOAM_DATA_TYPE : int
    {
        FoamTypeInvalid = 0,
        FoamTypeBool = 1,
        FoamTypeChar = 2,
        FoamTypeUChar = 3,
        FoamTypeShort = 4,
        FoamTypeUShort = 5,
        FoamTypeLong = 6,
        FoamTypeULong = 7,
        FoamTypeLongLong = 8,
        FoamTypeULongLong = 9,
        FoamTypeFloat = 10,
        FoamTypeDouble = 11,
        FoamTypeString = 12,
        FoamTypeStringCrypt = 13,
        FoamTypeFile = 14,
        FoamTypeBin = 15,
        FoamTypeStruct = 16,
        FoamTypeDataUnit = 17
    }
}
