/*
 * Contract for loading and saving the list of countdown configurations and for reporting whether a
 * config file is in use.
 */
using System.Collections.Generic;

namespace CountdownConnector;

internal interface IConnectorSettings
{
    public List<CountdownConfig> GetCountdownConfigs();

    public void SetCountdownConfigs(List<CountdownConfig> configs);

    public bool IsConfigFileActive();
}
