-- 小灯泡 (SmallBulb) agent
SmallBulbAgent = {}
return SmallBulbAgent
