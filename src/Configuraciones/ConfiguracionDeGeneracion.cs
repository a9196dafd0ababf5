/*
 * Plain settings holder with two string properties; both stay null until assigned.
 */
namespace Dalrazo.EFGen.Configuraciones
{
    public class ConfiguracionDeGeneracion
    {
        public string EspacioDeNombres { get; set; }
        public string Ruta { get; set; }
    }
}
