// The host's part, which the host program plays for real: reads the request JSON from the file named
// on the command line, calls PosProc.General and prints what it hands back.
using System;
using System.IO;
using CommonService.PubData;
using CommonService.Utils.Common;
using ZalvaNix.Proc;

bool ok = PosProc.General(File.ReadAllText(args[0]), out object resObj, out MsgInfo msgInfo);
Console.WriteLine("resObj: " + JsonHelper.ToJson(resObj));
Console.WriteLine("msgInfo: " + JsonHelper.ToJson(msgInfo));
return ok ? 0 : 1;
