using System;

namespace TelneMex.DesignTemplates.v2
{
    /// <summary>
    /// The short record a template is listed with; containers keep it beside the DesignTemplate.
    /// </summary>
    [Serializable]
    public class TemplateBrief
    {
    }
}
