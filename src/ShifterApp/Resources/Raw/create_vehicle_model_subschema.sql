-- The vehicle catalogue: one statement a line. Ids of types, makes, options and platforms are the
-- values of the VehicleType, Manufacturer, VehicleOption and AutopilotPlatformOptions enums.
-- An autopilot profile holds its VDB entries as "key:value" separated by ';'.
CREATE TABLE IF NOT EXISTS manufacturer_series (_id integer PRIMARY KEY, series text, manufacturerId integer)
CREATE TABLE IF NOT EXISTS autopilot_profile (_id integer PRIMARY KEY, data text)
CREATE TABLE IF NOT EXISTS vehicle_model (_id integer PRIMARY KEY, vehicleTypeId integer, vehicleSubTypeId integer, manufacturerId integer, seriesId integer, model text, vehicleOptionId integer, autopilotPlatformOptionId integer, autopilotProfileId integer, statusId integer, renamed integer)
INSERT OR IGNORE INTO manufacturer_series VALUES (1, 'Magnum', 1), (2, 'Axial-Flow', 1), (3, '8R', 6), (4, 'T7', 9)
INSERT OR IGNORE INTO autopilot_profile VALUES (1, 'vms:"Magnum 340";vbl:2.95;trw:2.03;alx:1.10;aly:0.00;alz:-3.10;vwi:2.60')
INSERT OR IGNORE INTO autopilot_profile VALUES (2, 'vms:"Axial-Flow 8250";vbl:3.70;alx:0.80;aly:0.00;alz:-3.90;vwi:3.50')
INSERT OR IGNORE INTO autopilot_profile VALUES (3, 'vms:"8R 410";vbl:3.05;trw:1.93;alx:1.20;aly:0.00;alz:-3.20;vwi:2.55')
INSERT OR IGNORE INTO vehicle_model VALUES (1, 0, 0, 1, 1, '340', 6, 2, 1, 0, 0), (2, 0, 0, 1, 1, '340', 6, 0, 1, 0, 0), (3, 3, 0, 1, 2, '8250', 6, 2, 2, 0, 0), (4, 0, 0, 6, 3, '410', 19, 2, 3, 0, 0), (5, 0, 0, 9, 4, '315', 179, 0, 0, 0, 0)
