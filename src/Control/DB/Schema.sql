CREATE TABLE NetworkInfo (MasterControlPort INTEGER, StorageControlPort INTEGER);
