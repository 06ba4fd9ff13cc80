/*
 * A serializable list pairing a tag string with a prefab to use for props.
 */
using UnityEngine;
using System.Collections.Generic;

public class PropsGenerator : MonoBehaviour {

    [System.Serializable]
    public class Prop
    {
        public string Tag;
        public GameObject Prefab;
    }

    public List<Prop> Props = new List<Prop>();
}
