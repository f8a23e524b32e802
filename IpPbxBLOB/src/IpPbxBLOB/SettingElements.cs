namespace IpPbxBLOB
{
using System;


// The element types of the UserSettings arrays. The Set...Number methods fill the arrays with
// default entries; no code reads an entry, so they hold no members.

public class CLineKeySetting
{
}

public class CNameKeySetting
{
}

public class HotKeyStruct
{
}

public class CPhoneSettings
{
}

public class CUrlSetting
{
}

public class CHistoryEntry
{
}

public class CSpecialRelation
{
}

public class CRingingSoundSetting
{
}

public class CTab
{
}

public class CCallbackOnBusyItem
{
}


}
