/*
 * Builds level maps in code as GameObject trees and registers each root under Map/Map plus the
 * level number. The constructor lays down the fixed group objects, and the helper methods add
 * paths, floors and characters. They all go through Add, which walks a slash path and creates any
 * missing nodes. Path returns the map so that calls can be chained.
 */
using System;
using proEscapeMasters;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Small level prefabs built in code and registered under Map/Map&lt;N&gt;, with the children and
/// components each handler reads.
/// </summary>
class TestMap
{
    /// <summary>
    /// Bone chain from Juese down to the neck, shared by the head and left-hand paths in Character.
    /// </summary>
    const string Bones = "Juese/Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Neck/";
    public readonly GameObject Root;

    public TestMap(int level)
    {
        Root = new GameObject("Map" + level);
        // Every map gets the same empty groups, a Ground with SelectColorGroup and a default car
        // at x = 20.
        foreach (var part in new[] { "Path", "Player", "PickUp", "Break", "Flapper", "Water", "Door", "Fan", "Bomb", "Nail", "Laser", "Ladder", "Police", "Cars" })
            Add(part, Vector3.zero);
        Add("Ground", Vector3.zero, typeof(SelectColorGroup));
        Car(new Vector3(20, 0, 0));
        Resources.Register("Map/Map" + level, Root);
    }

    /// <summary>Creates the object at that path (and missing parents) with those components.</summary>
    public GameObject Add(string path, Vector3 localPos, params Type[] components)
    {
        Transform t = Root.transform;
        foreach (var name in path.Split('/'))
        {
            // Existing children are reused, so repeating a path moves the same object and adds the
            // components to it again.
            var next = t.Find(name);
            if (next == null)
            {
                next = new GameObject(name).transform;
                next.SetParent(t, false);
            }
            t = next;
        }
        t.localPosition = localPos;
        foreach (var c in components) t.gameObject.AddComponent(c);
        return t.gameObject;
    }

    public void Car(Vector3 pos) => Add("Cars/Car1", pos);

    /// <summary>Path points at y = 0; SavePath's reach is 2 units.</summary>
    public TestMap Path(params float[] xs)
    {
        // Points are named P0, P1 and so on in argument order.
        for (int i = 0; i < xs.Length; i++) Add("Path/P" + i, new Vector3(xs[i], 0, 0), typeof(SavePath));
        return this;
    }

    public GameObject Floor(string name, Vector3 pos, Vector3 scale)
    {
        var floor = Add("Ground/" + name, pos, typeof(MeshRenderer), typeof(BoxCollider));
        floor.transform.localScale = scale;
        // Ground(T) and GroundBrush sit under the floor, each with its own renderer.
        Add("Ground/" + name + "/Ground(T)", Vector3.zero, typeof(MeshRenderer));
        Add("Ground/" + name + "/GroundBrush", Vector3.zero, typeof(MeshRenderer));
        return floor;
    }

    public GameObject Character(string name, Vector3 pos)
    {
        string p = "Player/" + name;
        var man = Add(p, pos, typeof(Rigidbody2D), typeof(CapsuleCollider2D), typeof(Animator));
        Add(p + "/Canvas/Text", Vector3.zero, typeof(Text));
        Add(p + "/Canvas/Slider", Vector3.zero, typeof(Slider));
        Add(p + "/WaterPoint", Vector3.zero, typeof(SphereCollider));
        Add(p + "/Juese", Vector3.zero, typeof(Animator));
        Add(p + "/Juese/front2", Vector3.zero, typeof(SkinnedMeshRenderer));
        Add(p + "/yan_002", Vector3.zero);
        // The head and left-hand paths share the Bones prefix, so Add creates the common chain
        // once and reuses it.
        Add(p + "/" + Bones + "Bip001 Head", Vector3.zero);
        Add(p + "/" + Bones + "Bip001 L Clavicle/Bip001 L UpperArm/Bip001 L Forearm/Bip001 L Hand", Vector3.zero);
        return man;
    }
}
