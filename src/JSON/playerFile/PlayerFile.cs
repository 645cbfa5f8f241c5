/*
 * Maps a JSON object whose "SCENE" key holds a SceneSection.
 */
using System.Runtime.Serialization;

namespace TalsaZo.JSON.playerFile
{
    [DataContract]
    internal class PlayerFile
    {
        [DataMember(Name = "SCENE")]
        public SceneSection sceneSection { get; set; }
    }
}
