/*
 * Loads design templates from a JSON file under the streaming assets folder and keeps them in a
 * lazily created single instance. The file's Templates array is read entry by entry: each entry's
 * Type string picks a subclass through Create, and that instance then fills itself through
 * FromObject. The Templates property loads on first use while the list is empty and logs a failure
 * instead of throwing, so callers then get an empty list. ReloadTemplates clears the list first
 * and lets exceptions through.
 */
using System;
using System.Collections.Generic;
using TelneMex.Utils;
using TelneMex.Utils.Text;
using JetBrains.Annotations;
using UnityEngine;

namespace TelneMex.DesignTemplates
{
    [Obsolete]
    public class DesignTemplateManager
    {
        public const string TEMPLATES_ROOT_PROPERTY_NAME = "Templates";
        
        private const string _TEMPLATES_FILENAME = "/Data/design_templates.json";

        private static DesignTemplateManager _instance;

        private readonly IList<DesignTemplate> _templateList = new List<DesignTemplate>();
        
        [NotNull]
        public static DesignTemplate Create(PatternType type)
        {
            DesignTemplate template;

            switch (type)
            {
                case PatternType.Image:
                    template = new ImageDesignTemplate();
                    break;
                
                case PatternType.Solid:
                    template = new SolidDesignTemplate();
                    break;
                
                case PatternType.Gradient:
                    template = new GradientDesignTemplate();
                    break;
                
                case PatternType.Preset:
                    template = new PresetDesignTemplate();
                    break;
                
                case PatternType.Kinetic:
                    template = new KineticDesignTemplate();
                    break;
                
                default:
                    throw new MissingComponentException("What the ...?");
            }

            return template;
        }

        public void ReloadTemplates()
        {
            _templateList.Clear();
            LoadTemplates();
        }

        private void LoadTemplates()
        {
            var json = System.IO.File.ReadAllText(TemplatesPath);

            var hash = JsonUtils.FromString(json);
            var templates = hash[TEMPLATES_ROOT_PROPERTY_NAME] as List<object>;

            // Each array element is cast to a string-keyed dictionary, and entries that
            // FromDictionary turns into null are skipped.
            foreach (Dictionary<string,object> templateDict in templates)
            {
                var value = JsonUtils.FromDictionary(templateDict);
                if (value == null)
                {
                    continue;
                }
                
                // Parsing ignores case, so a stored type such as "gradient" still selects
                // PatternType.Gradient.
                var type = 
                    (PatternType) Enum.Parse(typeof (PatternType), value[DesignTemplate.TYPE_PROPERTY_NAME].ToString (), true);
                var template = Create (type);
                
                template.FromObject(value);
                _templateList.Add(template);
            }
        }

        public static DesignTemplateManager Instance
        {
            get { return _instance ?? (_instance = new DesignTemplateManager ()); }
        }

        public static string TemplatesPath
        {
            get
            {
                return Application.streamingAssetsPath + _TEMPLATES_FILENAME;
            }
        }
        
        [NotNull]
        public IEnumerable<DesignTemplate> Templates
        {
            get
            {
                // An empty list starts a load on every access, including when the file holds no
                // templates or the last load failed.
                if (_templateList.Count == 0)
                {
                    try
                    {
                        LoadTemplates();
                    }
                    catch (Exception exp)
                    {
                        Debug.LogException(exp);
                    }
                }

                return _templateList;
            }
        }
    }
}
