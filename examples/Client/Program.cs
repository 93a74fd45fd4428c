// Example: uses KNmRdeta as a desktop client does. Arguments: server ("host:port"), service name,
// user and password.
using System;
using KNmRdetaBD;

class Program
{
    /// <summary>
    /// Object arrays print as their items in brackets, since Convert.ToString of an array gives its
    /// type name; the items are not expanded further, and null prints as an empty string.
    /// </summary>
    static string Show(object value)
    {
        object[] items = value as object[];
        return items == null ? Convert.ToString(value) : "[" + string.Join(", ", items) + "]";
    }

    static void Main(string[] args)
    {
        using (KNmRdeta rdeta = new KNmRdeta())
        {
            rdeta.Set_Appserver(args[0], args[1]);
            object salida;
            string error;
            int resultado = rdeta.ProgramLogin(new object[] { args[2], args[3] }, out salida, out error);
            Console.WriteLine("ProgramLogin: " + resultado + " " + Show(salida) + " error: '" + error + "'");
            // A nonzero result ends the example, because later calls are refused in a session that
            // has not signed in.
            if (resultado != 0) { return; }
            Console.WriteLine("BuscarFechaServidor: " + rdeta.BuscarFechaServidor());
            resultado = rdeta.Generic(new object[] { "hola", 42 }, out salida);
            Console.WriteLine("Generic: " + resultado + " " + Show(salida));
        }
    }
}
