using System;
using System.IO;
using foam_cswrapper;

// Builds a data unit, writes it to a file, reads it back and prints it.
class Program
{
    static int Main(string[] args)
    {
        String sFileName = (args.Length > 0) ? args[0] : Path.Combine(Path.GetTempPath(), "FoamExample.foam");

        CsFoamDataUnit oData = new CsFoamDataUnit(true);
        oData.setString("MsgType", "RegListReq");
        oData.setString("ErrText", "Fehler \"42\" in Zeile 1\nZeile 2");
        oData.setLong("Result", -1);
        oData.setDouble("Factor", 1.5);
        oData.setStringArray("Coverpages", new String[] { "Standard", "Privat", "Firma" });
        oData.setBin("MessageFile", new byte[] { 0x52, 0x49, 0x46, 0x46, 0x00, 0xFF });
        CsFoamDataUnit oComp = new CsFoamDataUnit(oData.createSubUnit("RegListComp", 0));
        oComp.setString("RegName", "CFG");
        oComp.setUShort("RegPort", 3217);

        if (!oData.writeData(sFileName))
        {
            Console.Error.WriteLine("writeData failed: {0}", CsFec.GetErrorString());
            return 1;
        }
        Console.WriteLine("written to {0}", sFileName);

        CsFoamDataUnit oRead = new CsFoamDataUnit();
        if (!oRead.readData(sFileName))
        {
            Console.Error.WriteLine("readData failed: {0}", CsFec.GetErrorString());
            return 1;
        }
        Console.WriteLine("read back, DumpBuf:");
        Console.Write(oRead.DumpBuf());
        return 0;
    }
}
