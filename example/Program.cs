// Does what a COM client does with KNmPrdef: connect, log in, call each method once, close.
using System;
using System.Text;
using KNmPrdefBD;

class Program
{
    static void Main(string[] args)
    {
        // args[0] is the host and args[1] the port; Set_Appserver must come first, since the tests
        // show a call without it ends in a COMException.
        var k = new KNmPrdef();
        k.Set_Appserver(args[0], args[1]);
        // owner and prms go by ref into several calls, so each printout shows what the latest call
        // left in them.
        object dataOut, owner = "owner", prms = "p1";
        string error;
        int n;
        Console.WriteLine("ProgramLogin(\"\"): " + k.ProgramLogin(new object[] { "" }, out dataOut, out error) + " " + error);
        // A successful login fills dataOut with an object[], which the cast needs; ana is then the
        // user of the later calls.
        Console.WriteLine("ProgramLogin(ana): " + k.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error) + " " + string.Join(",", (object[])dataOut));
        k.AsignaEmpresa(new object[] { "EMP01", "Bogota" });
        Console.WriteLine("AsignaEmpresa: EMP01");
        // prms here is one string, not an array; RecsOut comes back through n.
        var rec = k.AS_GetRecords("qEmpleados", -1, out n, 0, "select * from empleados", ref prms, ref owner);
        Console.WriteLine("AS_GetRecords: " + Encoding.UTF8.GetString((byte[])rec) + " RecsOut=" + n);
        var upd = k.AS_ApplyUpdates("qEmpleados", new byte[] { 1, 2, 0 }, -1, out n, ref owner);
        Console.WriteLine("AS_ApplyUpdates: " + upd.GetType().Name + " ErrorCount=" + n + " OwnerData=" + owner);
        Console.WriteLine("AS_RowRequest: " + Encoding.UTF8.GetString((byte[])k.AS_RowRequest("qEmpleados", Encoding.UTF8.GetBytes("fila 7"), 2, ref owner)) + " OwnerData=" + owner);
        Console.WriteLine("AS_DataRequest: " + k.AS_DataRequest("qCargos", new object[] { "a", 2 }));
        Console.WriteLine("AS_GetParams: " + k.AS_GetParams("qCargos", ref owner) + " OwnerData=" + owner);
        Console.WriteLine("AS_GetProviderNames: " + k.AS_GetProviderNames());
        // AS_Execute returns nothing: its results are only what it leaves in prms and owner.
        k.AS_Execute("qCargos", "borrar", ref prms, ref owner);
        Console.WriteLine("AS_Execute: Params=" + prms + " OwnerData=" + owner);
        Console.WriteLine("Generic: " + k.Generic(new object[] { "x", "y", 3 }, out dataOut) + " " + string.Join(",", (object[])dataOut));
        Console.WriteLine("BuscarFechaServidor: " + k.BuscarFechaServidor());
        k.ActualizarSalidas("NM001");
        Console.WriteLine("ActualizarSalidas: NM001");
        k.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "?v=1", "A", "ana", out dataOut);
        Console.WriteLine("BuscarPathProgramaArreglo: " + string.Join(",", (object[])dataOut));
        Console.WriteLine("GenerarRMT: " + k.GenerarRMT(new object[] { "r1", "r2", "r3" }));
        // The first item is the statement and the others its values; dataOut and error are both
        // printed.
        Console.WriteLine("EjecutarSQL: " + k.EjecutarSQL(new object[] { "select nombre from empleados where id = @id", 7, 8 }, out dataOut, out error) + " " + string.Join(",", (object[])dataOut) + " error=\"" + error + "\"");
        k.Dispose();
        Console.WriteLine("Dispose: ok");
    }
}
