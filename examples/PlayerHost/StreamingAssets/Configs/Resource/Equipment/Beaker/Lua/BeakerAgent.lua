-- 烧杯 (Beaker) agent
BeakerAgent = {}
return BeakerAgent
