// Stand-in for glTFast (GLTFast.GltfImport): not its code, only the members this project calls. Reads a .glb with SharpGLTF and turns its nodes and meshes into GameObjects.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SharpGLTF.Schema2;
using UnityEngine;

namespace GLTFast
{
    public class GltfImport
    {
        private ModelRoot m_Model;

        public int SceneCount => m_Model == null ? 0 : m_Model.LogicalScenes.Count;

        /// <summary>
        /// Parses synchronously and hands back an already completed task, whereas glTFast loads
        /// asynchronously.
        /// </summary>
        public Task<bool> LoadGltfBinary(byte[] bytes)
        {
            try
            {
                m_Model = ModelRoot.ParseGLB(new ArraySegment<byte>(bytes));
            }
            catch (Exception e)
            {
                Debug.LogError("glTF load failed: " + e.Message);
                return Task.FromResult(false);
            }
            return Task.FromResult(true);
        }

        public Task<bool> InstantiateSceneAsync(Transform parent, int sceneIndex)
        {
            foreach (Node node in m_Model.LogicalScenes[sceneIndex].VisualChildren)
            {
                Instantiate(node, parent);
            }
            return Task.FromResult(true);
        }

        private static void Instantiate(Node node, Transform parent)
        {
            GameObject go = new GameObject(node.Name ?? "Node");
            go.transform.SetParent(parent, false);
            // glTF is right-handed, Unity left-handed: X is mirrored.
            var t = node.LocalTransform;
            go.transform.localPosition = new Vector3(-t.Translation.X, t.Translation.Y, t.Translation.Z);
            go.transform.localRotation = new Quaternion(t.Rotation.X, -t.Rotation.Y, -t.Rotation.Z, t.Rotation.W);
            go.transform.localScale = new Vector3(t.Scale.X, t.Scale.Y, t.Scale.Z);

            if (node.Mesh != null)
            {
                var vertices = new List<Vector3>();
                var triangles = new List<int>();
                foreach (MeshPrimitive primitive in node.Mesh.Primitives)
                {
                    int offset = vertices.Count;
                    foreach (var p in primitive.GetVertexAccessor("POSITION").AsVector3Array())
                    {
                        vertices.Add(new Vector3(-p.X, p.Y, p.Z));
                    }
                    // Mirroring flips the winding, so each triangle is written back to front.
                    foreach (var (a, b, c) in primitive.GetTriangleIndices())
                    {
                        triangles.Add(offset + a);
                        triangles.Add(offset + c);
                        triangles.Add(offset + b);
                    }
                }
                // Only positions and triangles are copied. Unlike glTFast, no normals, UVs or
                // materials are imported, and the MeshRenderer gets no material.
                UnityEngine.Mesh mesh = new UnityEngine.Mesh();
                mesh.name = node.Mesh.Name;
                mesh.vertices = vertices.ToArray();
                mesh.triangles = triangles.ToArray();
                go.AddComponent<MeshFilter>().sharedMesh = mesh;
                go.AddComponent<MeshRenderer>();
            }

            foreach (Node child in node.VisualChildren)
            {
                Instantiate(child, go.transform);
            }
        }
    }
}
