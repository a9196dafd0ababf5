/*
 * Groups a Tabla, a name and Columna entries; Columnas starts as an empty list, not null.
 */
using System.Collections.Generic;

namespace Dalrazo.EFGen.Modelos
{
    public class Restriccion
    {
        public Tabla Tabla { get; set; }
        public string Nombre { get; set; }
        public List<Columna> Columnas { get; set; } = new List<Columna>();
    }
}
