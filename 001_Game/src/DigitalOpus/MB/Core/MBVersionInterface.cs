/*
 * Declares one contract for engine calls that callers go through instead of calling Unity
 * directly. It covers reporting a version string and major and minor numbers, reading and setting
 * game object activity, and finding scene objects by type. It also covers reading or writing mesh
 * UVs, bones, lightmap tiling, index format and blend shape frames.
 */
using UnityEngine;
using System;

namespace DigitalOpus.MB.Core{
	public interface MBVersionInterface {
		string version();
		int GetMajorVersion();
		int GetMinorVersion();
		//gameobject
		bool GetActive(GameObject go);
		void SetActive(GameObject go, bool isActive);
		void SetActiveRecursively(GameObject go, bool isActive);
		//scenes
		UnityEngine.Object[] FindSceneObjectsOfType(System.Type t);
		//meshes
		bool IsRunningAndMeshNotReadWriteable(Mesh m);
		Vector2[] GetMeshUV3orUV4(Mesh m, bool get3, MB2_LogLevel LOG_LEVEL);
		void MeshClear(Mesh m, bool t);
		void MeshAssignUV3(Mesh m, Vector2[] uv3s);
		void MeshAssignUV4(Mesh m, Vector2[] uv4s);
		Vector4 GetLightmapTilingOffset(Renderer r);
		Transform[] GetBones(Renderer r);
		void OptimizeMesh(Mesh m);
		int GetBlendShapeFrameCount(Mesh m, int shapeIndex);
		float GetBlendShapeFrameWeight(Mesh m, int shapeIndex, int frameIndex);
		/// <summary>
		/// Returns nothing; frame data travels through the caller-supplied arrays vs, ns and ts.
		/// </summary>
		void GetBlendShapeFrameVertices(Mesh m, int shapeIndex, int frameIndex, Vector3[] vs, Vector3[] ns, Vector3[] ts);
		void ClearBlendShapes(Mesh m);
		void AddBlendShapeFrame(Mesh m, string nm, float wt, Vector3[] vs, Vector3[] ns, Vector3[] ts);
		int MaxMeshVertexCount();
		void SetMeshIndexFormatAndClearMesh(Mesh m, int numVerts, bool vertices, bool justClearTriangles);
    }
}
