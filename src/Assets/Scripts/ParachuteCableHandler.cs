/*
 * Draws parachute cables as LineRenderers, one child object per start point, from fixed local
 * start points to the body joined by the DistanceJoint2D. The end of each cable is updated every
 * frame.
 */
using UnityEngine;

public class ParachuteCableHandler : MonoBehaviour {
    [SerializeField] private Material _ParachuteCableMaterial;
    private DistanceJoint2D _DistanceJoint;
    private Rigidbody2D _Rigidbody;
    /// <summary>
    /// Start points are in this object's local space, because the cables do not use world space.
    /// </summary>
    [SerializeField] private Vector3[] _CableStartPoints;

	// Use this for initialization
	void Start () {

        _DistanceJoint = GetComponent<DistanceJoint2D>();
        _Rigidbody = GetComponent<Rigidbody2D>();

        for(int x = 0; x< _CableStartPoints.Length; x++){
            var cable = new GameObject("cable_"+x);
            cable.transform.SetParent(transform,false);
            SetupCable(cable,x);
        }   
	}
    void SetupCable(GameObject CableObject, int Index){
        var cableRenderer = CableObject.AddComponent<LineRenderer>();
        cableRenderer.material = _ParachuteCableMaterial;
        cableRenderer.SetWidth(0.25f,0.25f);
        cableRenderer.useWorldSpace = false;
        cableRenderer.SetVertexCount(2);
        cableRenderer.SetPosition(0,_CableStartPoints[Index]);
        cableRenderer.SetPosition(1,GetTargetPosition());
    }

	// Update is called once per frame
	void Update () {
        var lineRenderers = GetComponentsInChildren<LineRenderer>();
        foreach(LineRenderer lineRenderer in lineRenderers){
            lineRenderer.SetPosition(1,GetTargetPosition());
        }
	}

    /// <summary>
    /// GetPoint turns the connected body's world position into this rigidbody's local space,
    /// matching the cables' local coordinates. Without a joint, the cables hang 7 units straight
    /// down.
    /// </summary>
    Vector3 GetTargetPosition(){
        if (_DistanceJoint != null)
        {
            return (Vector3)_Rigidbody.GetPoint(_DistanceJoint.connectedBody.position);
        }
        else
        {
            return Vector3.down * 7f;
        }
    }
}
