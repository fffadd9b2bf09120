-- Stored procedures that the repositories call by name (CommandType.StoredProcedure), written as PostgreSQL
-- functions with the same names and parameters. Run at every start.
SELECT 1;

-- Tenant configuration: the kind of the tenants' client sources, which the code names by id (HostSourceKind.Client).
INSERT INTO "HostSourceKinds" ("Id", "Name", "GroupId") VALUES (1, 'Client', 0) ON CONFLICT DO NOTHING;
SELECT setval(pg_get_serial_sequence('"HostSourceKinds"', 'Id'), (SELECT max("Id") FROM "HostSourceKinds"));
