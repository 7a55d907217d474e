/*
 * Holds named groups of agents and a simulation setup with deposit, fee, date range and direction.
 * Both constructors copy the passed list into a new one, so later edits to the caller's list don't
 * change the stored one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EasyForecast
{
    [Serializable]
    public class GroupOfAgents
    {
        public int id;
        public bool select;
        public bool check;
        public string name;
        public List<EFClasses.Agent> agents = new List<EFClasses.Agent>();

        public GroupOfAgents(string name, List<EFClasses.Agent> agents)
        {
            this.name = name;
            // Only the list is copied; the Agent objects themselves stay shared with the caller.
            this.agents = new List<EFClasses.Agent>();
            this.agents.AddRange(agents);
        }
    }

    [Serializable]
    public class SimulatorLab
    {
        public double depo;
        public double fee;
        public DateTime from, to;
        public bool isLong;
        public List<GroupOfAgents> groups = new List<GroupOfAgents>();
        public SimulatorLab(List<GroupOfAgents> groups)
        {
            depo = 10;
            fee = 0.25;
            isLong = true;

            this.groups = new List<GroupOfAgents>();

            // An empty input gets an agent-less "Default" group. It is added to the caller's own
            // list too, so every lab starts with at least one group.
            if (groups.Count == 0) groups.Add(new GroupOfAgents("Default", new List<EFClasses.Agent>()));
            this.groups.AddRange(groups);
        }
    }
}
