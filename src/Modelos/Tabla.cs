using System.Collections.Generic;

namespace Dalrazo.EFGen.Modelos
{
    public class Tabla
    {
        public Esquema Esquema { get; set; }
        public string Nombre { get; set; }
        /// <summary>
        /// Derived from Nombre: "LINEAS_PEDIDO" and "lineas_pedido" both give "LineasPedido".
        /// </summary>
        public string NombreDeClase => Nombre.ComoNombreDeClase();
        public List<Columna> Columnas { get; set; } = new List<Columna>();
        public Clave Clave { get; set; }
        public List<Indice> Indices { get; set; } = new List<Indice>();
        public List<Relacion> Relaciones { get; set; } = new List<Relacion>();
        /// <summary>
        /// Relations of other tables (or of this one) whose target restriction belongs to this table.
        /// </summary>
        public List<Relacion> RelacionesInversas { get; set; } = new List<Relacion>();
    }
}
