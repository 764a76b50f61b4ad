-- Schema of the default SQLite database Configs/GeoChemMaster.db, which is made from this file.
-- Layout: one column per line and a bare ')' line, because 009's Services/SqliteTableStructureProvider.cs
-- parses sqlite_master.sql line by line. Column names, order, types and lengths follow the entity classes
-- (getProperty<T> types, setProperty lengths); keys are caller-assigned strings (GUIDs), never identities.

-- ===== WelleNo.DbModels: system tables (users, organisations, roles, privileges, logs, data sources) =====

-- SysUserinfo (SysUserinfo.cs)
CREATE TABLE "sys_userinfo" (
  "id" VARCHAR(36) PRIMARY KEY,
  "usercode" VARCHAR(36),
  "district" VARCHAR(36),
  "address" VARCHAR(200),
  "cardaddress" VARCHAR(200),
  "devicestring" VARCHAR(100),
  "education" VARCHAR(100),
  "email" VARCHAR(100),
  "ethnicity" VARCHAR(30),
  "jointime" DATETIME,
  "loginname" VARCHAR(100),
  "netunid" VARCHAR(500),
  "phone" VARCHAR(50),
  "positional" VARCHAR(100),
  "privatekey" VARCHAR(800),
  "publickey" VARCHAR(500),
  "realname" VARCHAR(200),
  "qua" INTEGER,
  "registtime" DATETIME,
  "cardtype" VARCHAR(36),
  "cardno" VARCHAR(36),
  "ukeystring" VARCHAR(100),
  "userpassword" VARCHAR(100),
  "usersex" VARCHAR(4),
  "sortvalue" INTEGER,
  "status" INTEGER,
  "higherup" VARCHAR(36),
  "creator" VARCHAR(36),
  "createtime" DATETIME
);

-- SysOrganinfo (SysOrganinfo.cs)
CREATE TABLE "sys_organinfo" (
  "id" VARCHAR(36) PRIMARY KEY,
  "organname" VARCHAR(200),
  "organcode" VARCHAR(100),
  "district" VARCHAR(50),
  "organdescription" VARCHAR(2000),
  "organtype" INTEGER,
  "parentid" VARCHAR(36),
  "sortvalue" INTEGER,
  "status" INTEGER,
  "contact" VARCHAR(50),
  "address" VARCHAR(200),
  "manager" VARCHAR(36),
  "creator" VARCHAR(36),
  "createtime" DATETIME
);

-- RelOrganUser (RelOrganUser.cs)
CREATE TABLE "rel_organ_user" (
  "id" VARCHAR(36) PRIMARY KEY,
  "organid" VARCHAR(36),
  "userid" VARCHAR(36),
  "type" INTEGER
);

-- SysRoleinfo (SysRoleinfo.cs)
CREATE TABLE "sys_roleinfo" (
  "id" VARCHAR(36) PRIMARY KEY,
  "rolename" VARCHAR(64),
  "rolecode" VARCHAR(128),
  "roledescription" VARCHAR(2000),
  "type" VARCHAR(32),
  "status" INTEGER,
  "creator" VARCHAR(36),
  "createtime" DATETIME
);

-- RelRoleOpt (RelRoleOpt.cs)
CREATE TABLE "rel_role_opt" (
  "id" VARCHAR(36) PRIMARY KEY,
  "roleid" VARCHAR(36),
  "optid" VARCHAR(36),
  "type" INTEGER,
  "systemid" VARCHAR(36)
);

-- SysAuthorizeinfo (SysAuthorizeinfo.cs)
CREATE TABLE "sys_authorizeinfo" (
  "id" VARCHAR(36),
  "authcode" VARCHAR(36),
  "authname" VARCHAR(36),
  "authrelid" VARCHAR(36),
  "authtype" VARCHAR(36),
  PRIMARY KEY ("id", "authcode")
);

-- SysEffectRange (SysEffectRange.cs)
CREATE TABLE "sys_effect_range" (
  "id" VARCHAR(36) PRIMARY KEY,
  "roleid" VARCHAR(36),
  "type" VARCHAR(4),
  "onelevel" VARCHAR(255),
  "twolevel" VARCHAR(255),
  "haschildren" DECIMAL,
  "systemid" VARCHAR(36)
);

-- Moduleinfo (Moduleinfo.cs)
CREATE TABLE "moduleinfo" (
  "rid" VARCHAR(36) PRIMARY KEY,
  "cfgkey" VARCHAR(2000),
  "moduledesc" VARCHAR(500),
  "imageurl" VARCHAR(300),
  "mname" VARCHAR(100),
  "pageurl" VARCHAR(500),
  "parentid" VARCHAR(36),
  "mposition" INTEGER,
  "mright" INTEGER,
  "sortvalue" INTEGER,
  "systemid" VARCHAR(36),
  "moduletype" INTEGER,
  "pageid" VARCHAR(64)
);

-- Systeminfo (Systeminfo.cs)
CREATE TABLE "systeminfo" (
  "rid" VARCHAR(36) PRIMARY KEY,
  "createtime" DATETIME,
  "creator" VARCHAR(36),
  "srotvalue" INTEGER,
  "syscode" VARCHAR(50),
  "sysname" VARCHAR(100),
  "visiturl" VARCHAR(500),
  "systype" INTEGER
);

-- SysLoginfo (SysLoginfo.cs)
CREATE TABLE "sys_loginfo" (
  "id" VARCHAR(36) PRIMARY KEY,
  "username" VARCHAR(64),
  "userid" VARCHAR(36),
  "ip" VARCHAR(64),
  "operationdate" TEXT,
  "operationtype" VARCHAR(64),
  "operationinfo" VARCHAR(2000),
  "systemname" VARCHAR(100),
  "sortvalue" INTEGER
);

-- SysDatasource (SysDatasource.cs)
CREATE TABLE "sys_datasource" (
  "id" VARCHAR(36) PRIMARY KEY,
  "groupid" VARCHAR(36),
  "datasourcename" VARCHAR(100),
  "dbtype" VARCHAR(100),
  "dbserver" VARCHAR(128),
  "dbport" VARCHAR(64),
  "dbname" VARCHAR(100),
  "dbsid" VARCHAR(100),
  "dbpath" VARCHAR(200),
  "dbuser" VARCHAR(64),
  "dbpwd" VARCHAR(36),
  "isdefault" INTEGER,
  "regusterationdate" DATETIME,
  "remarks" VARCHAR(200),
  "sortvalue" INTEGER
);

-- SysDatasourcegroup (SysDatasourcegroup.cs)
CREATE TABLE "sys_datasourcegroup" (
  "id" VARCHAR(36) PRIMARY KEY,
  "groupname" VARCHAR(100),
  "pid" VARCHAR(36),
  "sortvalue" INTEGER
);

-- Systemconfig (Systemconfig.cs)
CREATE TABLE "systemconfig" (
  "rid" VARCHAR(36) PRIMARY KEY,
  "confgroup" VARCHAR(500),
  "confkey" VARCHAR(500),
  "confvalue" VARCHAR(500),
  "srotvalue" INTEGER
);


-- ===== WelleNo.Arcgis.Controls: map bookmarks =====

-- PrjBookmark (Model/PrjBookmark.cs)
CREATE TABLE "prj_bookmark" (
  "id" VARCHAR(72) PRIMARY KEY,
  "name" VARCHAR(200),
  "minx" DECIMAL,
  "miny" DECIMAL,
  "maxx" DECIMAL,
  "maxy" DECIMAL,
  "thumbnail" BLOB,
  "layernamelist" VARCHAR(2000),
  "createuser" VARCHAR(200),
  "createtime" DATETIME
);

-- ===== WelleNo.GaltaTec.Lib: field-sampling tables (from 009's DbModels/*.cs) =====
-- data_transfer_summary, data_transfer_result and team_item (Schema "dbo") belong to the remote
-- SQL Server; they stand here too so that a local copy holds every entity's table.

-- BaseMapInfo (DbModels/BaseMapInfo.cs)
CREATE TABLE "BaseMapInfo" (
  "ID" VARCHAR(36) PRIMARY KEY,
  "Type" VARCHAR(32),
  "Name" VARCHAR(50),
  "Ellipsoid" VARCHAR(50),
  "Project" VARCHAR(50),
  "LocalAddress" VARCHAR(200),
  "ServiceType" VARCHAR(50),
  "OnlineUrl" VARCHAR(512),
  "Left" DOUBLE,
  "Right" DOUBLE,
  "Top" DOUBLE,
  "Bottom" DOUBLE,
  "IfDefaultMap" VARCHAR(10),
  "Description" VARCHAR(200)
);

-- CardGeocheHMCmeas (DbModels/CardGeocheHMCmeas.cs)
CREATE TABLE "Card_GeocheHMCmeas" (
  "ID" VARCHAR(50) PRIMARY KEY,
  "workarea_name" VARCHAR(255),
  "samdete" DATETIME,
  "quadrangle_name" VARCHAR(255),
  "quadrangle_id" VARCHAR(255),
  "abscissa" DOUBLE,
  "ordinate" DOUBLE,
  "elevation" DOUBLE,
  "sample_id" VARCHAR(50),
  "orig_id" VARCHAR(50),
  "sampbag_id" VARCHAR(50),
  "drainage_level" VARCHAR(50),
  "drainage_type" VARCHAR(50),
  "drainage_condition" VARCHAR(50),
  "drainage_sediment" VARCHAR(50),
  "sampling_location" VARCHAR(150),
  "sampling_depth" DOUBLE,
  "sampsubstance" VARCHAR(50),
  "gravel" VARCHAR(50),
  "sand" VARCHAR(50),
  "clay" VARCHAR(50),
  "bedrock_outcrop" VARCHAR(100),
  "bedrock_types" VARCHAR(100),
  "catchment_bedrock" VARCHAR(100),
  "mineralization" VARCHAR(50),
  "alteration" VARCHAR(200),
  "main_minerals" VARCHAR(50),
  "change_information" VARCHAR(200),
  "remarks" VARCHAR(200),
  "sampler" VARCHAR(50),
  "examiner" VARCHAR(50),
  "checkdate" VARCHAR(50),
  "necessary_photos" VARCHAR(254),
  "other_photos" VARCHAR(254),
  "Storage_time" DATETIME,
  "storage_id" VARCHAR(255),
  "receive_status" INTEGER,
  "sample_team" INTEGER
);

-- CardGeocherockmeas (DbModels/CardGeocherockmeas.cs)
CREATE TABLE "Card_Geocherockmeas" (
  "ID" VARCHAR(50) PRIMARY KEY,
  "workarea_name" VARCHAR(255),
  "samdete" DATETIME,
  "quadrangle_name" VARCHAR(255),
  "quadrangle_id" VARCHAR(255),
  "abscissa" DOUBLE,
  "ordinate" DOUBLE,
  "elevation" DOUBLE,
  "sample_id" VARCHAR(50),
  "orig_id" VARCHAR(50),
  "sampbag_id" VARCHAR(50),
  "sampling_location" VARCHAR(150),
  "weathered" VARCHAR(150),
  "sampling_approach" VARCHAR(50),
  "color" VARCHAR(50),
  "bedrock_outcrop" VARCHAR(200),
  "sampling_bedrock" VARCHAR(200),
  "periphery_bedrock" VARCHAR(200),
  "mineralization" VARCHAR(50),
  "alteration" VARCHAR(200),
  "contamination" VARCHAR(50),
  "change_information" VARCHAR(200),
  "remarks" VARCHAR(50),
  "sampler" VARCHAR(50),
  "examiner" VARCHAR(50),
  "checkdate" VARCHAR(50),
  "necessary_photos" VARCHAR(254),
  "other_photos" VARCHAR(254),
  "Storage_time" DATETIME,
  "storage_id" VARCHAR(255),
  "receive_status" INTEGER,
  "sample_team" INTEGER
);

-- CardGeochesoilmeas (DbModels/CardGeochesoilmeas.cs)
CREATE TABLE "Card_Geochesoilmeas" (
  "ID" VARCHAR(50) PRIMARY KEY,
  "workarea_name" VARCHAR(255),
  "samdete" DATETIME,
  "quadrangle_name" VARCHAR(255),
  "quadrangle_id" VARCHAR(255),
  "abscissa" DOUBLE,
  "ordinate" DOUBLE,
  "elevation" DOUBLE,
  "sample_id" VARCHAR(50),
  "orig_id" VARCHAR(50),
  "sampbag_id" VARCHAR(50),
  "sampling_location" VARCHAR(150),
  "sampling_depth" VARCHAR(50),
  "layer" VARCHAR(50),
  "Sample_composition" VARCHAR(50),
  "gravel" VARCHAR(50),
  "sand" VARCHAR(50),
  "clay" VARCHAR(50),
  "genetic_type" VARCHAR(50),
  "color" VARCHAR(50),
  "sampling_bedrock" VARCHAR(200),
  "periphery_bedrock" VARCHAR(200),
  "mineralization" VARCHAR(50),
  "alteration" VARCHAR(200),
  "change_information" VARCHAR(200),
  "remarks" VARCHAR(200),
  "sampler" VARCHAR(50),
  "examiner" VARCHAR(50),
  "checkdate" VARCHAR(50),
  "necessary_photos" VARCHAR(254),
  "other_photos" VARCHAR(254),
  "Storage_time" DATETIME,
  "storage_id" VARCHAR(255),
  "receive_status" INTEGER,
  "sample_team" INTEGER
);

-- CardRegionGeoWaSed (DbModels/CardRegionGeoWaSed.cs)
CREATE TABLE "Card_RegionGeoWaSed" (
  "ID" VARCHAR(50) PRIMARY KEY,
  "workarea_name" VARCHAR(255),
  "samdete" DATETIME,
  "quadrangle_name" VARCHAR(255),
  "quadrangle_id" VARCHAR(255),
  "abscissa" DOUBLE,
  "ordinate" DOUBLE,
  "elevation" DOUBLE,
  "sample_id" VARCHAR(50),
  "orig_id" VARCHAR(50),
  "sampbag_id" VARCHAR(50),
  "drainage_level" VARCHAR(50),
  "drainage_type" VARCHAR(50),
  "drainage_condition" VARCHAR(50),
  "drainage_sediment" VARCHAR(50),
  "sampling_layer" VARCHAR(50),
  "sampsubstance" VARCHAR(50),
  "gravel" VARCHAR(50),
  "sand" VARCHAR(50),
  "clay" VARCHAR(50),
  "color" VARCHAR(200),
  "bedrock_outcrop" VARCHAR(200),
  "bedrock_types" VARCHAR(200),
  "catchment_bedrock" VARCHAR(200),
  "mineralization" VARCHAR(50),
  "alteration" VARCHAR(200),
  "contamination" VARCHAR(50),
  "change_information" VARCHAR(200),
  "remarks" VARCHAR(200),
  "sampler" VARCHAR(50),
  "examiner" VARCHAR(50),
  "checkdate" VARCHAR(50),
  "necessary_photos" VARCHAR(254),
  "other_photos" VARCHAR(254),
  "Storage_time" DATETIME,
  "storage_id" VARCHAR(255),
  "receive_status" INTEGER,
  "sample_team" INTEGER
);

-- CardRegionGeoWaSedNew (DbModels/CardRegionGeoWaSedNew.cs)
CREATE TABLE "Card_RegionGeoWaSed_New" (
  "ID" VARCHAR(50) PRIMARY KEY,
  "Project_Name" VARCHAR(50),
  "Date" DATETIME,
  "Code_250K" VARCHAR(50),
  "Name_250K" VARCHAR(50),
  "Code_50K" VARCHAR(50),
  "Name_50K" VARCHAR(50),
  "GPS_DeviceNO" VARCHAR(50),
  "Longitude" DOUBLE,
  "Latitude" DOUBLE,
  "Elevation" INTEGER,
  "Sample_No" VARCHAR(50),
  "Normal_No" VARCHAR(50),
  "Sample_Type" VARCHAR(50),
  "Version" VARCHAR(50),
  "Topography" VARCHAR(50),
  "Stream_Order" VARCHAR(50),
  "Drainage_Width" VARCHAR(50),
  "Flow" VARCHAR(50),
  "Compostion" VARCHAR(10),
  "Color" VARCHAR(50),
  "Outcrop" VARCHAR(50),
  "Litho_Name" VARCHAR(50),
  "Litho_Sym" VARCHAR(50),
  "Min_Name" VARCHAR(50),
  "Min_Sym" VARCHAR(50),
  "Unit_Name" VARCHAR(150),
  "Unit_Sym" VARCHAR(50),
  "Alte_Name" VARCHAR(50),
  "Alte_Sym" VARCHAR(50),
  "Site_Contam" VARCHAR(50),
  "Change" VARCHAR(50),
  "Note" VARCHAR(200),
  "Photos" VARCHAR(200),
  "Sampler" VARCHAR(50),
  "Reviewer" VARCHAR(50),
  "checkdate" VARCHAR(50),
  "Storage_time" DATETIME,
  "storage_id" VARCHAR(255),
  "receive_status" INTEGER,
  "sample_team" INTEGER
);

-- Check2Geochewildsamp (DbModels/Check2Geochewildsamp.cs)
CREATE TABLE "Check2_Geochewildsamp" (
  "id" VARCHAR(50) PRIMARY KEY,
  "workarea_name" VARCHAR(255),
  "quadrangle_name" VARCHAR(255),
  "quadrangle_id" VARCHAR(255),
  "checkdate" DATETIME,
  "sample_id" VARCHAR(50),
  "check_sampler" VARCHAR(50),
  "point_error" VARCHAR(50),
  "rationality_sampoint" VARCHAR(150),
  "Synchange_sampoint" VARCHAR(50),
  "bedrock" VARCHAR(150),
  "mineralization" VARCHAR(150),
  "sample_medium" VARCHAR(150),
  "Sample_composition" VARCHAR(150),
  "Sample_weight" VARCHAR(150),
  "evaluation" VARCHAR(250),
  "correction" VARCHAR(250),
  "signature" VARCHAR(50),
  "Storage_time" DATETIME,
  "storage_id" VARCHAR(255),
  "receive_status" INTEGER
);

-- Check2_lndoorgc (DbModels/Check2_lndoorgc.cs)
CREATE TABLE "Check2_Indoorgc" (
  "workarea_name" VARCHAR(255),
  "quadrangle_name" VARCHAR(255),
  "quadrangle_id" VARCHAR(255),
  "id" VARCHAR(50) PRIMARY KEY,
  "checkdate" DATETIME,
  "material_complete" VARCHAR(250),
  "synquestion" VARCHAR(250),
  "correction_status" VARCHAR(250),
  "sample_id" VARCHAR(50),
  "check_sampler" VARCHAR(50),
  "trackconsist" VARCHAR(50),
  "bedrock" VARCHAR(50),
  "alteration" VARCHAR(50),
  "pconsist" VARCHAR(50),
  "photos" VARCHAR(50),
  "evaluation" VARCHAR(250),
  "correction" VARCHAR(250),
  "signature" VARCHAR(50),
  "Storage_time" DATETIME,
  "storage_id" VARCHAR(255),
  "receive_status" INTEGER
);

-- Check3Geochewildsamp (DbModels/Check3Geochewildsamp.cs)
CREATE TABLE "Check3_Geochewildsamp" (
  "id" VARCHAR(50) PRIMARY KEY,
  "workarea_name" VARCHAR(255),
  "quadrangle_name" VARCHAR(255),
  "quadrangle_id" VARCHAR(255),
  "checkdate" DATETIME,
  "sample_id" VARCHAR(50),
  "check_sampler" VARCHAR(50),
  "point_error" VARCHAR(50),
  "rationality_sampoint" VARCHAR(150),
  "Synchange_sampoint" VARCHAR(50),
  "bedrock" VARCHAR(150),
  "mineralization" VARCHAR(150),
  "sample_medium" VARCHAR(150),
  "Sample_composition" VARCHAR(150),
  "Sample_weight" VARCHAR(150),
  "evaluation" VARCHAR(250),
  "correction" VARCHAR(250),
  "signature" VARCHAR(50),
  "Storage_time" DATETIME,
  "storage_id" VARCHAR(255),
  "receive_status" INTEGER
);

-- Check3_lndoorgc (DbModels/Check3_lndoorgc.cs)
CREATE TABLE "Check3_Indoorgc" (
  "workarea_name" VARCHAR(255),
  "quadrangle_name" VARCHAR(255),
  "quadrangle_id" VARCHAR(255),
  "id" VARCHAR(50) PRIMARY KEY,
  "checkdate" DATETIME,
  "material_complete" VARCHAR(250),
  "synquestion" VARCHAR(250),
  "correction_status" VARCHAR(250),
  "c2_material_complete" VARCHAR(250),
  "c2_synquestion" VARCHAR(250),
  "c2_correction_status" VARCHAR(250),
  "sample_id" VARCHAR(50),
  "check_sampler" VARCHAR(50),
  "trackconsist" VARCHAR(50),
  "bedrock" VARCHAR(50),
  "alteration" VARCHAR(50),
  "pconsist" VARCHAR(50),
  "photos" VARCHAR(50),
  "evaluation" VARCHAR(250),
  "correction" VARCHAR(250),
  "signature" VARCHAR(50),
  "Storage_time" DATETIME,
  "storage_id" VARCHAR(255),
  "receive_status" INTEGER
);

-- CheckGPS (DbModels/CheckGPS.cs)
CREATE TABLE "Check_GPS" (
  "id" VARCHAR(36) PRIMARY KEY,
  "gps_device" TEXT,
  "Markname" VARCHAR(50),
  "lm_longitude" DOUBLE,
  "lm_latitude" DOUBLE,
  "lm_elevation" DOUBLE,
  "coord1_lo" DOUBLE,
  "coord1_la" DOUBLE,
  "coord1_loerr" DOUBLE,
  "coord1_laerr" DOUBLE,
  "coord1_el" DOUBLE,
  "coord1_elerr" DOUBLE,
  "coord2_lo" DOUBLE,
  "coord2_la" DOUBLE,
  "coord2_loerr" DOUBLE,
  "coord2_laerr" DOUBLE,
  "coord2_el" DOUBLE,
  "coord2_elerr" DOUBLE,
  "coord3_lo" DOUBLE,
  "coord3_la" DOUBLE,
  "coord3_loerr" DOUBLE,
  "coord3_laerr" DOUBLE,
  "coord3_el" DOUBLE,
  "coord3_elerr" DOUBLE,
  "coord4_lo" DOUBLE,
  "coord4_la" DOUBLE,
  "coord4_loerr" DOUBLE,
  "coord4_laerr" DOUBLE,
  "coord4_el" DOUBLE,
  "coord4_elerr" DOUBLE,
  "coord5_lo" DOUBLE,
  "coord5_la" DOUBLE,
  "coord5_loerr" DOUBLE,
  "coord5_laerr" DOUBLE,
  "coord5_el" DOUBLE,
  "coord5_elerr" DOUBLE,
  "coord6_lo" DOUBLE,
  "coord6_la" DOUBLE,
  "coord6_loerr" DOUBLE,
  "coord6_laerr" DOUBLE,
  "coord6_el" DOUBLE,
  "coord6_elerr" DOUBLE,
  "coord7_lo" DOUBLE,
  "coord7_la" DOUBLE,
  "coord7_loerr" DOUBLE,
  "coord7_laerr" DOUBLE,
  "coord7_el" DOUBLE,
  "coord7_elerr" DOUBLE,
  "coord8_lo" DOUBLE,
  "coord8_la" DOUBLE,
  "coord8_loerr" DOUBLE,
  "coord8_laerr" DOUBLE,
  "coord8_el" DOUBLE,
  "coord8_elerr" DOUBLE,
  "coord9_lo" DOUBLE,
  "coord9_la" DOUBLE,
  "coord9_loerr" DOUBLE,
  "coord9_laerr" DOUBLE,
  "coord9_el" DOUBLE,
  "coord9_elerr" DOUBLE,
  "coord10_lo" DOUBLE,
  "coord10_la" DOUBLE,
  "coord10_loerr" DOUBLE,
  "coord10_laerr" DOUBLE,
  "coord10_el" DOUBLE,
  "coord10_elerr" DOUBLE,
  "coordlo_eaverage" DOUBLE,
  "coordla_eaverage" DOUBLE,
  "coordel_eaverage" DOUBLE,
  "coordlo_vstanderr" DOUBLE,
  "coordla_vstanderr" DOUBLE,
  "coordel_vstanderr" DOUBLE,
  "coordlo_maxerr" DOUBLE,
  "coordla_maxerr" DOUBLE,
  "coordel_maxerr" DOUBLE,
  "coordlo_averagerr" DOUBLE,
  "coordla_averagerr" DOUBLE,
  "coordel_averagerr" DOUBLE,
  "recorder" TEXT,
  "rechecker" VARCHAR(50),
  "viewdate" DATETIME,
  "storage_time" DATETIME,
  "workarea" VARCHAR(50)
);

-- attributes (DbModels/CheckGeochegrmu.cs)
CREATE TABLE "Check_Geochegrmu" (
  "ID" VARCHAR(50) PRIMARY KEY,
  "workareaname" VARCHAR(255),
  "checkdate" DATETIME,
  "quadrangle_name" TEXT,
  "quadrangle_id" VARCHAR(255),
  "sample_id" VARCHAR(50),
  "track" VARCHAR(150),
  "photos" VARCHAR(150),
  "rationality_sampoint" VARCHAR(150),
  "Synchange_sampoint" VARCHAR(50),
  "bedrock" VARCHAR(150),
  "mineralization" VARCHAR(150),
  "sample_medium" VARCHAR(150),
  "Sample_composition" VARCHAR(150),
  "Sample_weight" VARCHAR(150),
  "evaluation" VARCHAR(250),
  "correction" VARCHAR(250),
  "selftester" VARCHAR(50),
  "mutualtester" VARCHAR(50),
  "Storage_time" DATETIME,
  "storage_id" VARCHAR(255),
  "receive_status" INTEGER
);

-- CheckGeochegrse (DbModels/CheckGeochegrse.cs)
CREATE TABLE "Check_Geochegrse" (
  "ID" VARCHAR(50) PRIMARY KEY,
  "workareaname" VARCHAR(255),
  "checkdate" DATETIME,
  "quadrangle_name" VARCHAR(255),
  "quadrangle_id" VARCHAR(255),
  "sample_id" VARCHAR(50),
  "track" VARCHAR(150),
  "photos" VARCHAR(150),
  "rationality_sampoint" VARCHAR(150),
  "Synchange_sampoint" VARCHAR(50),
  "bedrock" VARCHAR(150),
  "mineralization" VARCHAR(150),
  "sample_medium" VARCHAR(150),
  "Sample_composition" VARCHAR(150),
  "Sample_weight" VARCHAR(150),
  "selftester" VARCHAR(50),
  "Storage_time" DATETIME,
  "storage_id" VARCHAR(255),
  "receive_status" INTEGER
);

-- CheckGroup (DbModels/CheckGroup.cs)
CREATE TABLE "Check_Group" (
  "id" VARCHAR(36) PRIMARY KEY,
  "name" VARCHAR(50),
  "phone" VARCHAR(16),
  "rolecode" INTEGER,
  "affiliation" VARCHAR(32),
  "password" VARCHAR(255)
);

-- DataDictionaryOther (DbModels/DataDictionaryOther.cs)
CREATE TABLE "DataDictionary_Other" (
  "oid" VARCHAR(32) PRIMARY KEY,
  "ddtablename" VARCHAR(32),
  "field" VARCHAR(32),
  "en_field" VARCHAR(32),
  "explain" VARCHAR(32),
  "en_explain" VARCHAR(32),
  "SortValue" INTEGER,
  "DDTableName_EN" VARCHAR(32)
);

-- DataDictionarySurveyMethods (DbModels/DataDictionarySurveyMethods.cs)
CREATE TABLE "DataDictionary_SurveyMethods" (
  "oid" VARCHAR(32) PRIMARY KEY,
  "ddtablename" VARCHAR(32),
  "field" VARCHAR(32),
  "en_field" VARCHAR(32),
  "ismain" TEXT,
  "SortValue" INTEGER,
  "DDTableName_EN" VARCHAR(32)
);

-- DataExchangeCheck (DbModels/DataExchangeCheck.cs)
CREATE TABLE "data_transfer_result" (
  "id" VARCHAR(255) PRIMARY KEY,
  "upload_table_name" VARCHAR(255),
  "table_name" VARCHAR(255),
  "check_status" VARCHAR(255),
  "storage_status" INTEGER,
  "storage_num" INTEGER,
  "storage_id" VARCHAR(255)
);

-- DataExchange (DbModels/DataExchangeEntity.cs)
CREATE TABLE "data_transfer_summary" (
  "id" VARCHAR(255) PRIMARY KEY,
  "workarea_name" VARCHAR(255),
  "upload_user" VARCHAR(255),
  "process_team" VARCHAR(255),
  "sample_quantity" VARCHAR(255),
  "upload_time" DATETIME,
  "receive_status" INTEGER,
  "receive_time" DATETIME,
  "RepeatProcessing" VARCHAR(255),
  "TaskDescription" VARCHAR(255),
  "DataLocation" VARCHAR(255)
);

-- DeliverySample (DbModels/DeliverySample.cs)
CREATE TABLE "Delivery_Sample" (
  "ID" VARCHAR(50) PRIMARY KEY,
  "workarea" VARCHAR(255),
  "quadrangle_name" VARCHAR(255),
  "quadrangle_id" VARCHAR(255),
  "s_date" DATETIME,
  "sampletype" VARCHAR(50),
  "Sample_weight" VARCHAR(50),
  "sampbag_id" VARCHAR(50),
  "sample_id" VARCHAR(50),
  "sampgiver" VARCHAR(50),
  "sampreceiver" VARCHAR(50),
  "Remark" VARCHAR(250),
  "Storage_time" DATETIME,
  "storage_id" VARCHAR(255),
  "receive_status" INTEGER
);

-- DeploymentSample (DbModels/DeploymentSample.cs)
CREATE TABLE "Deployment_Sample" (
  "sample_id" VARCHAR(50) PRIMARY KEY,
  "orig_id" VARCHAR(50),
  "workarea_name" VARCHAR(255),
  "abscissa" DOUBLE,
  "ordinate" DOUBLE,
  "sample_team" INTEGER,
  "sampling_status" VARCHAR(20),
  "quadrangle_id" VARCHAR(255),
  "frame_name" VARCHAR(255),
  "assign_date" DATETIME,
  "sampling_date" DATETIME,
  "storage_id" VARCHAR(255),
  "receive_status" INTEGER,
  "Storage_status" INTEGER,
  "map5_code" VARCHAR(255),
  "samp_type" VARCHAR(255)
);

-- DiscripAdddiscard (DbModels/DiscripAdddiscard.cs)
CREATE TABLE "Discrip_adddiscard" (
  "ID" VARCHAR(50) PRIMARY KEY,
  "workarea_name" VARCHAR(255),
  "date" DATETIME,
  "quadrangle_name" VARCHAR(255),
  "quadrangle_id" VARCHAR(255),
  "longitude_planned" DOUBLE,
  "latitude_planned" DOUBLE,
  "elevation_planned" DOUBLE,
  "longitude_alternative" DOUBLE,
  "latitude_alternative" DOUBLE,
  "elevation_alternative" DOUBLE,
  "sample_id" VARCHAR(50),
  "geochemist" VARCHAR(50),
  "reason" VARCHAR(200),
  "type_of_alternative" VARCHAR(50),
  "reasonable_alternative" VARCHAR(50),
  "mutualtester_comment" VARCHAR(250),
  "mutualtester" VARCHAR(50),
  "reviewer_comment" VARCHAR(50),
  "examiner" VARCHAR(50),
  "changedate" DATETIME,
  "Storage_time" DATETIME,
  "storage_id" VARCHAR(255),
  "receive_status" INTEGER
);

-- Editrecord (DbModels/Editrecord.cs)
CREATE TABLE "editrecord" (
  "id" VARCHAR(36) PRIMARY KEY,
  "tablename" VARCHAR(128),
  "tabledataid" VARCHAR(36),
  "tablefield" VARCHAR(128),
  "date" DATETIME,
  "oldvalue" VARCHAR(512),
  "newvalue" VARCHAR(512),
  "remark" VARCHAR(512),
  "modifier" VARCHAR(64)
);

-- ItemInfo (DbModels/ItemInfo.cs)
CREATE TABLE "ItemInfo" (
  "item_id" VARCHAR(150) PRIMARY KEY,
  "item_name" VARCHAR(255),
  "workarea_name" VARCHAR(255),
  "quadrangle_name" VARCHAR(255),
  "quadrangle_id" VARCHAR(255),
  "company" VARCHAR(255),
  "Affiliation" VARCHAR(255),
  "method" VARCHAR(255),
  "workmeans" VARCHAR(255),
  "mainsample_medium" VARCHAR(255),
  "auxiliarysampling_medium" VARCHAR(255),
  "folder" VARCHAR(60),
  "dbname" VARCHAR(50)
);

-- SampleAll (DbModels/SampleAll.cs)
CREATE TABLE "Total_sample" (
  "id" INTEGER PRIMARY KEY,
  "sample_id" VARCHAR(50),
  "samdete" DATETIME,
  "ynprocess" VARCHAR(50),
  "Process_status" VARCHAR(50),
  "Process_place" VARCHAR(150)
);

-- SampleGroup (DbModels/SampleGroup.cs)
CREATE TABLE "SampleGroup" (
  "group_id" INTEGER PRIMARY KEY,
  "group_name" VARCHAR(50)
);

-- SampleProcessing (DbModels/SampleProcessing.cs)
CREATE TABLE "Sample_Processing" (
  "ID" TEXT PRIMARY KEY,
  "sample_id" TEXT,
  "workarea" TEXT,
  "quadrangle_name" VARCHAR(50),
  "quadrangle_id" VARCHAR(50),
  "orig_weight" DOUBLE,
  "Sample_weight" DOUBLE,
  "processor" TEXT,
  "acceptor" TEXT,
  "Process_date" DATETIME,
  "Remark" TEXT,
  "storage_time" DATETIME
);

-- UserInfo (DbModels/UserInfo.cs)
CREATE TABLE "UserInfo" (
  "user_id" VARCHAR(50) PRIMARY KEY,
  "username" VARCHAR(50),
  "phone_number" VARCHAR(11),
  "userrole" VARCHAR(50),
  "team" VARCHAR(50),
  "login_name" VARCHAR(50),
  "password" VARCHAR(50),
  "gender" VARCHAR(10),
  "email" VARCHAR(30),
  "weixin" VARCHAR(50),
  "affiliation" VARCHAR(32)
);

-- WebTeamItem (DbModels/WebTeamItem.cs)
CREATE TABLE "team_item" (
  "id" VARCHAR(255) PRIMARY KEY,
  "name" VARCHAR(255),
  "catalog_id" VARCHAR(255),
  "create_time" DATETIME,
  "english_name" VARCHAR(255),
  "display_order" INTEGER,
  "team_code" INTEGER
);

-- Dictionary entries the screens offer: personnel identities (user roles) and survey methods with
-- their sampling media; oid and SortValue are whole numbers, as the dictionary screen parses them.
INSERT INTO "DataDictionary_Other" ("oid","ddtablename","field","en_field","explain","en_explain","SortValue","DDTableName_EN") VALUES ('1','人员身份','项目负责人/技术负责人','Project leader/Technical director','负责项目与技术','In charge of the project',1,'Personnel identity');
INSERT INTO "DataDictionary_Other" ("oid","ddtablename","field","en_field","explain","en_explain","SortValue","DDTableName_EN") VALUES ('2','人员身份','采样员','Sampler','野外采样','Field sampling',2,'Personnel identity');
INSERT INTO "DataDictionary_Other" ("oid","ddtablename","field","en_field","explain","en_explain","SortValue","DDTableName_EN") VALUES ('3','人员身份','质检员','Quality inspector','质量检查','Quality checks',3,'Personnel identity');
INSERT INTO "DataDictionary_Other" ("oid","ddtablename","field","en_field","explain","en_explain","SortValue","DDTableName_EN") VALUES ('4','调查方法','水系沉积物测量','Stream sediment survey','','',4,'Survey method');
INSERT INTO "DataDictionary_Other" ("oid","ddtablename","field","en_field","explain","en_explain","SortValue","DDTableName_EN") VALUES ('5','调查方法','土壤测量','Soil survey','','',5,'Survey method');
INSERT INTO "DataDictionary_Other" ("oid","ddtablename","field","en_field","explain","en_explain","SortValue","DDTableName_EN") VALUES ('6','调查方法','岩石测量','Rock survey','','',6,'Survey method');
INSERT INTO "DataDictionary_Other" ("oid","ddtablename","field","en_field","explain","en_explain","SortValue","DDTableName_EN") VALUES ('7','调查方法','重砂测量','Heavy mineral survey','','',7,'Survey method');
INSERT INTO "DataDictionary_SurveyMethods" ("oid","ddtablename","field","en_field","ismain","SortValue","DDTableName_EN") VALUES ('1','水系沉积物测量','水系沉积物','Stream sediment','True',1,'Stream sediment survey');
INSERT INTO "DataDictionary_SurveyMethods" ("oid","ddtablename","field","en_field","ismain","SortValue","DDTableName_EN") VALUES ('2','水系沉积物测量','重砂','Heavy mineral concentrate','False',2,'Stream sediment survey');
INSERT INTO "DataDictionary_SurveyMethods" ("oid","ddtablename","field","en_field","ismain","SortValue","DDTableName_EN") VALUES ('3','水系沉积物测量','岩石','Rock','False',3,'Stream sediment survey');
INSERT INTO "DataDictionary_SurveyMethods" ("oid","ddtablename","field","en_field","ismain","SortValue","DDTableName_EN") VALUES ('4','土壤测量','土壤','Soil','True',4,'Soil survey');
INSERT INTO "DataDictionary_SurveyMethods" ("oid","ddtablename","field","en_field","ismain","SortValue","DDTableName_EN") VALUES ('5','土壤测量','岩石','Rock','False',5,'Soil survey');
INSERT INTO "DataDictionary_SurveyMethods" ("oid","ddtablename","field","en_field","ismain","SortValue","DDTableName_EN") VALUES ('6','岩石测量','岩石','Rock','True',6,'Rock survey');
INSERT INTO "DataDictionary_SurveyMethods" ("oid","ddtablename","field","en_field","ismain","SortValue","DDTableName_EN") VALUES ('7','重砂测量','重砂','Heavy mineral concentrate','True',7,'Heavy mineral survey');
-- The web base maps the map page switches between (Type = the ImageString/TerrainString/VectorString texts).
INSERT INTO "BaseMapInfo" ("ID","Type","Name","Ellipsoid","Project","LocalAddress","ServiceType","OnlineUrl","Left","Right","Top","Bottom","IfDefaultMap","Description") VALUES ('00000000-0000-0000-0000-000000000001','影像','影像图','WGS84','经纬度投影','','GoogleMap','',-180,180,85,-85,'√','');
INSERT INTO "BaseMapInfo" ("ID","Type","Name","Ellipsoid","Project","LocalAddress","ServiceType","OnlineUrl","Left","Right","Top","Bottom","IfDefaultMap","Description") VALUES ('00000000-0000-0000-0000-000000000002','地形','地形图','WGS84','经纬度投影','','GoogleMap','',-180,180,85,-85,'×','');
INSERT INTO "BaseMapInfo" ("ID","Type","Name","Ellipsoid","Project","LocalAddress","ServiceType","OnlineUrl","Left","Right","Top","Bottom","IfDefaultMap","Description") VALUES ('00000000-0000-0000-0000-000000000003','矢量','高程图','WGS84','经纬度投影','','GoogleMap','',-180,180,85,-85,'×','');
-- A plain user for 004's own login (LoginValidation over sys_userinfo, which 009's Startup replaces with
-- IUserLogin; the Business tests log in through it): login "user", password "123456" stored as
-- SecurityHelper.SEncryptString("123456") (the default UserLoginWindowOption.PasswordEncryption), status 2
-- (usable), qua 0 (not a superuser), in the organisation "0001" as its main organisation (rel_organ_user.type 1).
INSERT INTO "sys_organinfo" ("id", "organname", "organcode", "organtype", "parentid", "sortvalue", "status", "createtime")
VALUES ('0001', '默认机构', '0001', 4, '#', 1, 0, '2026-12-13 00:00:00');
INSERT INTO "sys_userinfo" ("id", "usercode", "loginname", "realname", "qua", "registtime", "userpassword", "sortvalue", "status", "createtime")
VALUES ('6f0c1a52-7d3e-4b8e-9a51-3c2f0e8b7d10', '6f0c1a52-7d3e-4b8e-9a51-3c2f0e8b7d10', 'user', '普通用户', 0, '2026-12-13 00:00:00', 'J8eNuIZyJndpZZfpfE5GxcHn2NGlnCgMToS10728q1A=', 1, 2, '2026-12-13 00:00:00');
INSERT INTO "rel_organ_user" ("id", "organid", "userid", "type")
VALUES ('0b6e3f7a-2c41-4d9b-8e25-7a1d5c9f3e20', '0001', '6f0c1a52-7d3e-4b8e-9a51-3c2f0e8b7d10', 1);
-- The same plain user in 009's UserInfo table, which Startup's login checks (IUserLogin, which lets every
-- user in as a superuser, qua 99): login "user", password "123456" stored as SecurityHelper.Md5Sum("123456"),
-- a sampler in no team; the ribbon's user button finds this row by its user_id (the sys_userinfo id above).
INSERT INTO "UserInfo" ("user_id", "username", "userrole", "login_name", "password")
VALUES ('6f0c1a52-7d3e-4b8e-9a51-3c2f0e8b7d10', '普通用户', '采样员', 'user', 'e10adc3949ba59abbe56e057f20f883e');
