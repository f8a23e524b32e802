using System;
using IpPbxBLOB;

// Loads a default settings block, measures its BLOB before and after setting a forwarding number,
// copies the settings and releases the blocks.
UserSettings settings = new UserSettings();
Console.WriteLine("Default forwarding number: \"{0}\", line keys: {1}", settings.m_sDefaultForwardImmediatelyDialNumber, settings.m_LineKeySettings.Length);
int sizeBefore = settings.GetSizeOfBLOB();
settings.m_sDefaultForwardImmediatelyDialNumber = "0301234";
settings.m_bDefaultForwardImmediately = 1;
int sizeAfter = settings.GetSizeOfBLOB();
Console.WriteLine("BLOB size: {0} bytes, with forwarding number {1}: {2} bytes", sizeBefore, settings.m_sDefaultForwardImmediatelyDialNumber, sizeAfter);

UserSettings copy = new UserSettings(settings);
Console.WriteLine("Copy forwards to {0} (on: {1})", copy.m_sDefaultForwardImmediatelyDialNumber, copy.m_bDefaultForwardImmediately);

settings.Dispose();
settings.Dispose();
Helper helper = new Helper();
helper.Dispose();
Console.WriteLine("Blocks released");
