using System;
using System.Collections.Generic;

namespace XSpliteS.Commun
{
    /// <summary>
    /// 设备保活: holds the device links it watches. While the heartbeat is on, each link's worker
    /// probes it, reconnects it and raises its status event; off, they do nothing.
    /// </summary>
    public class DevicesKeepAliveTool
    {
        private static DevicesKeepAliveTool m_inst = new DevicesKeepAliveTool();
        private List<ActiveTaskThread> m_tasks = new List<ActiveTaskThread>();
        private Dictionary<ActiveTaskThread, DeviceStatusEventHandler> m_handlers = new Dictionary<ActiveTaskThread, DeviceStatusEventHandler>();
        private volatile bool m_heartbeat = false;

        public static DevicesKeepAliveTool GetInst()
        {
            return m_inst;
        }

        /// <summary>
        /// Watches task and reports its status to handler.
        /// </summary>
        public void AddActiveTask(ActiveTaskThread task, DeviceStatusEventHandler handler)
        {
            lock (m_tasks)
            {
                RemoveTask(task);
                task.KeepAlive = true;
                task.DeviceStatusEvent += handler;
                m_handlers[task] = handler;
                m_tasks.Add(task);
            }
        }

        private void RemoveTask(ActiveTaskThread task)
        {
            DeviceStatusEventHandler handler;
            if (m_handlers.TryGetValue(task, out handler))
            {
                task.DeviceStatusEvent -= handler;
                m_handlers.Remove(task);
            }
            task.KeepAlive = false;
            m_tasks.Remove(task);
        }

        public bool IsHeartbeatEnabled()
        {
            return m_heartbeat;
        }

        /// <summary>
        /// Sets the heartbeat and returns what it was.
        /// </summary>
        public bool EnableHeartbeat(bool enable)
        {
            bool old = m_heartbeat;
            m_heartbeat = enable;
            return old;
        }

        public void StartTask()
        {
            lock (m_tasks)
            {
                foreach (ActiveTaskThread task in m_tasks)
                {
                    task.StartTask();
                }
            }
        }

        /// <summary>
        /// Stops every watched link (workers and sockets) and forgets them.
        /// </summary>
        public void StopTask()
        {
            List<ActiveTaskThread> tasks;
            lock (m_tasks)
            {
                tasks = new List<ActiveTaskThread>(m_tasks);
                foreach (ActiveTaskThread task in tasks)
                {
                    RemoveTask(task);
                }
            }
            foreach (ActiveTaskThread task in tasks)
            {
                task.StopTask();
            }
        }

        /// <summary>
        /// Stops watching one device; its link stays open.
        /// </summary>
        public void removeActiveTaskById(uint devId)
        {
            lock (m_tasks)
            {
                foreach (ActiveTaskThread task in m_tasks.ToArray())
                {
                    if (task.DevId == devId)
                    {
                        RemoveTask(task);
                    }
                }
            }
        }
    }
}
