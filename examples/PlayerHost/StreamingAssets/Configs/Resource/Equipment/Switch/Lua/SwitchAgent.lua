-- 开关 (Switch) agent
SwitchAgent = {}
return SwitchAgent
