using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hides the obstacles it lists once the player has passed it, so that they do not stand between the
/// player and the camera.
/// </summary>
public class ObstacleTransparencyCheckPoint : MonoBehaviour
{
    private static readonly List<ObstacleTransparencyCheckPoint> CheckPoints = new List<ObstacleTransparencyCheckPoint>();

    public List<Renderer> obstacles;

    private StageScript _stage;

    public static void MakeAllObstaclesVisible()
    {
        foreach (var checkPoint in CheckPoints)
            checkPoint.SetObstaclesVisible(true);
    }

    private void Awake()
    {
        _stage = GetComponentInParent<StageScript>();
        CheckPoints.Add(this);
    }

    private void OnDestroy()
    {
        CheckPoints.Remove(this);
    }

    private void Update()
    {
        var player = PlayerController.Instance;
        if (player && player.CurrentStage == _stage &&
            Vector3.Dot(player.transform.position - transform.position, transform.forward) > 0)
            SetObstaclesVisible(false);
    }

    private void SetObstaclesVisible(bool visible)
    {
        foreach (var obstacle in obstacles)
            obstacle.enabled = visible;
    }
}
