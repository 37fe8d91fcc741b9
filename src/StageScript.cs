using System;
using System.Linq;
using Dreamteck.Splines;
using UnityEngine;

/// <summary>
/// Where the camera stands while the player is on a stage.
/// </summary>
[Serializable]
public class CameraData
{
    public Vector3 positionOffset;
    public Quaternion rotationOffset = Quaternion.identity;
    public float fov = 60;
}

/// <summary>
/// One piece of a level's path. Its SplineComputer's points are given from the stage's origin, facing
/// forward, until SetPositionAndRotation moves them into place in the world.
/// </summary>
public class StageScript : MonoBehaviour
{
    /// <summary>
    /// Sideways distance between two lanes.
    /// </summary>
    public const float LaneWidth = 0.6f;

    public int stageId;
    public bool finalStage;
    public bool ladderStage;
    public bool cameraFollowRotation;
    public CameraData cameraData = new CameraData();

    private SplineComputer _spline;

    public float StageLength => _spline.CalculateLength();

    public Quaternion Rotation => transform.rotation;

    private void Awake()
    {
        _spline = GetComponent<SplineComputer>();
    }

    /// <summary>
    /// Places the stage's path at start, facing direction, and hands back its end point and level end
    /// direction for the next stage.
    /// </summary>
    public void SetPositionAndRotation(ref Vector3 start, ref Vector3 direction)
    {
        transform.position = start;
        transform.rotation = Quaternion.LookRotation(direction);
        _spline.points = _spline.points.Select(point => transform.TransformPoint(point)).ToArray();

        var end = _spline.points[_spline.points.Length - 1];
        direction = end - _spline.points[_spline.points.Length - 2];
        direction.y = 0;
        direction = direction.normalized;
        start = end;
    }

    public float GetMinYPosition()
    {
        return _spline.points.Min(point => point.y);
    }

    public void SetSplineYPositionOffset(float offset)
    {
        _spline.points = _spline.points.Select(point => point + Vector3.up * offset).ToArray();
    }

    /// <summary>
    /// The point at the actor's distance on this stage, moved sideways to its character's lane.
    /// </summary>
    public Vector3 ReCalculateCurrentPosition(ActorControllerBase actor)
    {
        var position = _spline.EvaluatePosition(actor.DistanceOnStage, out var direction);
        var side = Vector3.Cross(Vector3.up, direction).normalized;
        return position + side * (actor.SelectedCharacter.PositionOffset * LaneWidth);
    }

    public Quaternion GetRotation(float distance)
    {
        _spline.EvaluatePosition(distance, out var direction);
        direction.y = 0;
        return Quaternion.LookRotation(direction);
    }
}
