-- 灯座 (LampHolder) agent
LampHolderAgent = {}
return LampHolderAgent
