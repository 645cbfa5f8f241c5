/*
 * Binds the JSON key "Scene File" to filepath.
 */
using System.Runtime.Serialization;


namespace TalsaZo.JSON.playerFile
{
    [DataContract]
    class SceneSection
    {
        [DataMember(Name = "Scene File")]
        public string filepath { get; set; }
    }
}
