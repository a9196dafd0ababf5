namespace Dalrazo.EFGen.Configuraciones
{
    /// <summary>
    /// Where and in which namespace the context, the entity classes and their configurations are written.
    /// </summary>
    public class ConfiguracionDeSalida
    {
        public ConfiguracionDeGeneracionDeContexto Contexto { get; set; }
        public ConfiguracionDeGeneracion Modelos { get; set; }
        public ConfiguracionDeGeneracion Configuraciones { get; set; }
    }
}
