/*
 * A named schema and its tables, which the context lists in order.
 */
using System.Collections.Generic;

namespace Dalrazo.EFGen.Modelos
{
    public class Esquema
    {
        public string Nombre { get; set; }
        public List<Tabla> Tablas { get; set; } = new List<Tabla>();
    }
}
