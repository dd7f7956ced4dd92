/*
 * Draws green UI lines from each selected enemy to each of its possible waypoints, using a list of
 * selected enemies kept in step by SelectEnemy and UnselectEnemy. Every refresh destroys all
 * existing lines and rebuilds them. Nothing is drawn when waypoint lines are switched off in the
 * editor options.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EnemyEditorController : MonoBehaviour
{
    public UiLine UiLinePrefab;

    private List<UiLine> _uiLines = new List<UiLine>();
    private List<EnemyObjectSpeaker> _selectedEnemies = new List<EnemyObjectSpeaker>();
    private bool _isLinesVisible => EditorSTF.SiegeEditorOptions.IsWaypointsLinesOn;
    private bool _isPathsVisible => EditorSTF.SiegeEditorOptions.IsWaypointsPathsOn;

    public void SelectEnemy(EnemyObjectSpeaker enemySpeaker)
    {
        if (!_selectedEnemies.Contains(enemySpeaker))
        {
            _selectedEnemies.Add(enemySpeaker);
        }

        int tmpCount = EditorSTF.ObjectSelector.GetPreselectedSpeakersCount();

        // Redraws only when at most one speaker is preselected; otherwise the lines wait for a
        // later refresh.
        if (tmpCount <= 1)
        {
            RefreshConnectionLines();
        }
    }

    public void UnselectEnemy(EnemyObjectSpeaker enemySpeaker)
    {
        if (_selectedEnemies.Contains(enemySpeaker))
        {
            _selectedEnemies.Remove(enemySpeaker);
        }

        RefreshConnectionLines();
    }

    public void RefreshConnectionLines()
    {
        for (int i = 0; i < _uiLines.Count; i++)
        {
            // Lines are rebuilt from scratch each time, e.g. two enemies with three waypoints each
            // give six lines.
            Destroy(_uiLines[i].gameObject);
        }

        _uiLines.Clear();

        if (_isLinesVisible)
        {
            for (int i = 0; i < _selectedEnemies.Count; i++)
            {
                for (int j = 0; j < _selectedEnemies[i].EnemyBaseData.PossibleWaypoints.Count; j++)
                {
                    int id = _selectedEnemies[i].EnemyBaseData.PossibleWaypoints[j].Id;
                    // A waypoint id with no matching speaker yields null, which DrawLine skips
                    // without drawing.
                    WaypointSpeaker speaker = EditorSTF.MainController.ObjectsEditorController.GetWaypointObjectSpeaker(id);
                    DrawLine(_selectedEnemies[i], speaker, Color.green);
                }
            }
        }
    }

    private void DrawLine(EnemyObjectSpeaker startSpeaker, WaypointSpeaker endSpeaker, Color color)
    {
        if (startSpeaker == null || endSpeaker == null)
        {
            return;
        }

        var line = Instantiate(UiLinePrefab, EditorSTF.UiEditorManager.WaypointLinesHolder);
        line.Set(startSpeaker.transform, endSpeaker.EnemyWaypoint.transform, false);
        line.SetColor(color);
        _uiLines.Add(line);
    }
}
