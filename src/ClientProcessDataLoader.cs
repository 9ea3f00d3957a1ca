/*
 * Deserializes JSON into a two-level table, keyed first by animation name and then by process type
 * name, and answers lookups from it. GetProcessData turns the FightProcessType enum into its name
 * for the inner key. When either level is missing, it logs which key was not found and returns
 * null.
 */
using System.Collections.Generic;
using Quaterex.ProjectM.BattleSimulater.Process;
using Quaterex.ProjectM.Config;
using Newtonsoft.Json;
using UnityEngine;

public class ClientProcessDataLoader: IProcessDataLoader
{
    /// <summary>
    /// animationName | <fightProcessType, ProcessData>
    /// </summary> 
    public Dictionary<string, Dictionary<string, ProcessData>> processDataTable = new Dictionary<string, Dictionary<string, ProcessData>>();

    public ClientProcessDataLoader(string json)
    {
        // Replaces the empty table set by the field initializer. Because lookups use
        // processType.ToString(), the inner keys of the JSON objects must be enum member names.
        processDataTable = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, ProcessData>>>(json);
    }

    public ProcessData GetProcessData(string animationName, FightProcessType processType)
    {
        if (processDataTable.ContainsKey(animationName))
        {
            Dictionary<string, ProcessData> processTable = processDataTable[animationName];
            if (processTable.ContainsKey(processType.ToString()))
            {
                return processTable[processType.ToString()];
            }
            else
            {
                Debug.LogError("Can't find process " + processType.ToString() + " for animation " + animationName);
            }
        }
        else
        {
            Debug.LogError("Can't find process list for animation " + animationName);
        }

        return null;
    }
}
