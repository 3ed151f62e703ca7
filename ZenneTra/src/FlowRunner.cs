/*
 * Animates a run through the node graph. Each reached node is highlighted, runners travel its
 * incoming attribute splines, then one runner travels its outgoing flow spline to the next node.
 * Progress is a small state machine (Sleep, AttributesIn, Flow) advanced by RunnerDone, which the
 * one SplineRunner given this as listener calls when it finishes. Only one run at a time is
 * allowed, and Sleep stops a run by making later RunnerDone calls do nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZenneTra.Logic;

public class FlowRunner : MonoBehaviour, SplineRunner.RunnerDone
{
    public SplineRunner splineRunnerPrefab;
    public Button stopButton;
    enum Stages { Sleep, AttributesIn, Flow }

    private Node current;
    private List<Node> flowStack = new List<Node>();
    private int selector;
    private Stages stage;

    public void Run(Node start)
    {
        if (stage != Stages.Sleep)
        {
            Debug.Log("FlowRunner already running");
            return;
        }
        // flowStack collects each node reached in this run and is cleared only here.
        flowStack.Clear();
        Reach(start);
    }

    void Reach(Node node)
    {
        flowStack.Add(node);
        current = node;
        current.SetInnerColorSelected();
        AttributesIn();
    }

    void AttributesIn()
    {
        stage = Stages.AttributesIn;
        stopButton.gameObject.SetActive(true);
        bool runnerStarted = false;

        // The first pass finds the index of the last non-attribute input socket that has
        // connections, so exactly one started runner gets the callback.
        int lastNotEmpty = 0;
        for (int s = 0; s < current.attributes.Count; s++)
        {
            Socket socket = current.attributes[s];
            if (socket.info.type == SocketType.Attribute || socket.info.direction != SocketDirection.In || socket.inConnections.Count == 0)
            {
                continue;
            }
            lastNotEmpty = s;
        }

        for (int s = 0; s < current.attributes.Count; s++)
        {
            Socket socket = current.attributes[s];
            if (socket.info.type == SocketType.Attribute || socket.info.direction != SocketDirection.In)
            {
                continue;
            }
            bool isSocketLastNotEmpty = s == lastNotEmpty;
            for (int c = 0; c < socket.inConnections.Count; c++)
            {
                runnerStarted = true;
                bool isInConnectionLast = c == socket.inConnections.Count - 1;
                SplineRunner runner = Instantiate(splineRunnerPrefab);
                runner.transform.parent = LogicModule.inst.flowRunner.transform;
                // Later sockets move slower: s = 0 gives 0.5 + 10 × 0.05 = 1.0, s = 4 gives 0.8,
                // and s = 10 gives 0.5.
                float timeScale = 0.5f + (10 - s) * 0.05f;
                Color color = LogicModule.inst.flowCreator.selectedColorVariable;
                // Only the last connection of the last non-empty socket passes this as the
                // listener. The others run with no callback, so completion of the stage is taken
                // from that one runner.
                runner.Run(socket.inCones[c].spline, timeScale, color, isSocketLastNotEmpty && isInConnectionLast ? this : null);
            }
        }

        // With no incoming connections, the attribute stage is skipped by advancing straight to
        // Flow.
        if (!runnerStarted)
        {
            RunnerDone();
        }
    }

    void Flow()
    {
        stage = Stages.Flow;
        stopButton.gameObject.SetActive(true);
        // Integer Random.Range excludes the upper bound, so selector is a valid index when
        // selectors exist. With none it is 0, and the bounds check below prevents indexing.
        selector = Random.Range(0, current.connectionOutSelectors.Count);
        // A plain connectionOut with a spline takes priority over selector outputs, and only its
        // first spline is animated.
        if (current.connectionOut != null && current.connectionOut.outConnectionSplines.Count > 0)
        {
            SplineRunner runner = Instantiate(splineRunnerPrefab);
            runner.transform.parent = LogicModule.inst.flowRunner.transform;
            float timeScale = 1.0f;
            Color color = LogicModule.inst.flowCreator.selectedColorAction;
            runner.Run(current.connectionOut.outConnectionSplines[0].Spline, timeScale, color, this);
        }
        else if(selector < current.connectionOutSelectors.Count && current.connectionOutSelectors[selector].outConnectionSplines.Count > 0)
        {
            SplineRunner runner = Instantiate(splineRunnerPrefab);
            runner.transform.parent = LogicModule.inst.flowRunner.transform;
            float timeScale = 1.0f;
            Color color = LogicModule.inst.flowCreator.selectedColorAction;
            runner.Run(current.connectionOutSelectors[selector].outConnectionSplines[0].Spline, timeScale, color, this);
        }
        else
        {
            // With nothing to follow, the node's colour is restored and the run ends.
            current.SetInnerColor();
            stage = Stages.Sleep;
            stopButton.gameObject.SetActive(false);
        }
    }

    void FlowOn()
    {
        current.SetInnerColor();
        // These branches mirror Flow: the next node is the first out-connection of connectionOut,
        // or of the randomly chosen selector socket.
        if (current.connectionOut != null && current.connectionOut.outConnections.Count > 0)
        {
            Reach(current.connectionOut.outConnections[0].GetNode());
        }
        else if (current.connectionOutSelectors.Count > 0 && current.connectionOutSelectors[selector].outConnections.Count > 0)
        {
            Reach(current.connectionOutSelectors[selector].outConnections[0].GetNode());
        }
    }

    public void Sleep()
    {
        stage = Stages.Sleep;
        stopButton.gameObject.SetActive(false);
    }

    public void RunnerDone()
    {
        // While asleep neither branch matches, so a runner finishing after Sleep does nothing.
        if (stage == Stages.AttributesIn)
        {
            Flow();
        }
        else if (stage == Stages.Flow)
        {
            FlowOn();
        }
    }

    public bool IsRunning()
    {
        return !(stage == Stages.Sleep);
    }

    public bool IsCurrentRunning(Node node)
    {
        return stage != Stages.Sleep && node == current;
    }
}
