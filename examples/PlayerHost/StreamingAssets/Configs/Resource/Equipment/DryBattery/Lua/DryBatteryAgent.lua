-- 干电池 (DryBattery) agent
DryBatteryAgent = {}
return DryBatteryAgent
