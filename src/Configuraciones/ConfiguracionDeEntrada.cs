/*
 * Plain settings holder with one string and a list of strings; Tablas stays null until assigned.
 */
using System.Collections.Generic;

namespace Dalrazo.EFGen.Configuraciones
{
    public class ConfiguracionDeEntrada
    {
        public string CadenaDeConexion { get; set; }
        public List<string> Tablas { get; set; }
    }
}
