-- Stored procedures that the repositories call by name (CommandType.StoredProcedure), written as PostgreSQL
-- functions with the same names and parameters. Run at every start.
SELECT 1;

-- Dashboard charts: the procedures of EvaluationRepository and EvaluationMatchRepository. They take no tenant, as
-- the repositories send none. A period runs from "from" to the whole day of "to"; a match counts under the date of
-- its evaluation and under the kind of the host source of its name.
CREATE OR REPLACE FUNCTION sp_EvaluationsCountByUserResultsSelect("from" timestamp, "to" timestamp)
RETURNS TABLE (UserId bigint, UserPeriod int, CountForAutomatic int, CountForYes int, CountForNo int) LANGUAGE sql AS $$
    SELECT e."UserId", (EXTRACT(YEAR FROM e."EvaluatedOn") * 100 + EXTRACT(MONTH FROM e."EvaluatedOn"))::int,
        (COUNT(*) FILTER (WHERE e."FinalResultId" = 3))::int, (COUNT(*) FILTER (WHERE e."FinalResultId" = 4))::int,
        (COUNT(*) FILTER (WHERE e."FinalResultId" = 5))::int
    FROM "Evaluations" e
    WHERE e."EvaluatedOn" >= "from" AND e."EvaluatedOn" < "to"::date + 1
    GROUP BY 1, 2 ORDER BY 1, 2
$$;

CREATE OR REPLACE FUNCTION sp_EvaluationsByEvaluationResultChartData("from" timestamp, "to" timestamp)
RETURNS TABLE (Period int, EvaluationResult int, Count int) LANGUAGE sql AS $$
    SELECT (EXTRACT(YEAR FROM e."EvaluatedOn") * 100 + EXTRACT(MONTH FROM e."EvaluatedOn"))::int, e."FinalResultId", COUNT(*)::int
    FROM "Evaluations" e
    WHERE e."EvaluatedOn" >= "from" AND e."EvaluatedOn" < "to"::date + 1 AND e."FinalResultId" IN (3, 4, 5)
    GROUP BY 1, 2 ORDER BY 1, 2
$$;

CREATE OR REPLACE FUNCTION sp_CreationUserList() RETURNS TABLE (UserId bigint) LANGUAGE sql AS $$
    SELECT DISTINCT "CreatorUserId" FROM "Evaluations" WHERE "CreatorUserId" IS NOT NULL
$$;

CREATE OR REPLACE FUNCTION sp_LastUpdatesUserList() RETURNS TABLE (UserId bigint) LANGUAGE sql AS $$
    SELECT DISTINCT "LastModifierUserId" FROM "Evaluations" WHERE "LastModifierUserId" IS NOT NULL
$$;

CREATE OR REPLACE FUNCTION sp_MatchesBySource_ChartData("from" timestamp, "to" timestamp)
RETURNS TABLE (KindId int, Count int) LANGUAGE sql AS $$
    SELECT s."KindId", COUNT(DISTINCT m."Id")::int
    FROM "EvaluationMatches" m
    JOIN "Evaluations" e ON e."Id" = m."EvaluationId"
    JOIN "HostSources" s ON s."SourceName" = m."Source"
    WHERE e."EvaluatedOn" >= "from" AND e."EvaluatedOn" < "to"::date + 1
    GROUP BY s."KindId"
$$;

-- The top-level kinds (GroupId 0) that have matches: a kind's own id, or its group's.
CREATE OR REPLACE FUNCTION sp_SourceKindMatchesList() RETURNS TABLE (KindId int) LANGUAGE sql AS $$
    SELECT DISTINCT CASE WHEN k."GroupId" = 0 THEN k."Id" ELSE k."GroupId" END
    FROM "EvaluationMatches" m
    JOIN "HostSources" s ON s."SourceName" = m."Source"
    JOIN "HostSourceKinds" k ON k."Id" = s."KindId"
$$;

-- Matches of a kind and of the kinds of its group (0: all), by the situation (Enabled flag) of their source.
CREATE OR REPLACE FUNCTION sp_MatchesBySourceKindSituation_ChartData("from" timestamp, "to" timestamp, "sourceKindId" int)
RETURNS TABLE (Situation int, Count int) LANGUAGE sql AS $$
    SELECT s."Enabled"::int, COUNT(DISTINCT m."Id")::int
    FROM "EvaluationMatches" m
    JOIN "Evaluations" e ON e."Id" = m."EvaluationId"
    JOIN "HostSources" s ON s."SourceName" = m."Source"
    JOIN "HostSourceKinds" k ON k."Id" = s."KindId"
    WHERE e."EvaluatedOn" >= "from" AND e."EvaluatedOn" < "to"::date + 1
        AND ("sourceKindId" = 0 OR k."Id" = "sourceKindId" OR k."GroupId" = "sourceKindId")
    GROUP BY 1
$$;

-- The people of the runs of a batch control configuration, by approval result or by system result.
CREATE OR REPLACE FUNCTION sp_EvaluationsCountByEvaluationResult_BatchControl("batchControlId" bigint, "evaluationResult" int)
RETURNS int LANGUAGE sql AS $$
    SELECT COUNT(*)::int FROM "PersonControlRecords" p
    JOIN "BatchControlRecords" r ON r."Id" = p."ControlRecordId"
    JOIN "PersonEvaluationResults" x ON x."Id" = p."EvaluationResultId"
    WHERE r."ControlConfigId" = "batchControlId" AND x."ApprovalResult" = "evaluationResult"
$$;

CREATE OR REPLACE FUNCTION sp_EvaluationsCountBySystemResult_BatchControl("batchControlId" bigint, "systemResult" int)
RETURNS int LANGUAGE sql AS $$
    SELECT COUNT(*)::int FROM "PersonControlRecords" p
    JOIN "BatchControlRecords" r ON r."Id" = p."ControlRecordId"
    JOIN "PersonEvaluationResults" x ON x."Id" = p."EvaluationResultId"
    WHERE r."ControlConfigId" = "batchControlId" AND x."SystemResult" = "systemResult"
$$;

-- A configuration belongs to one tenant, so the tenant's counts are the configuration's.
CREATE OR REPLACE FUNCTION sp_EvaluationsCountByEvaluationResultTenant_BatchControl("batchControlId" bigint, "evaluationResult" int)
RETURNS int LANGUAGE sql AS $$ SELECT sp_EvaluationsCountByEvaluationResult_BatchControl("batchControlId", "evaluationResult") $$;

CREATE OR REPLACE FUNCTION sp_EvaluationsCountBySystemResultTenant_BatchControl("batchControlId" bigint, "systemResult" int)
RETURNS int LANGUAGE sql AS $$ SELECT sp_EvaluationsCountBySystemResult_BatchControl("batchControlId", "systemResult") $$;
-- Data sync and tenant set-up: the LDI data set that segmented info reads (DataSets.Code = the view): one row per
-- evaluated person ("Id") of a tenant, with the results of the person's latest evaluation.
CREATE OR REPLACE VIEW ldi_person_evaluations AS
SELECT DISTINCT ON ("TenantId", "CandidatClientId") "CandidatClientId" AS "Id", "TenantId", "Id" AS "EvaluationId", "EvaluatedOn",
    "FinalResultId", "SystemResultId", "UserResultId"
FROM "Evaluations" WHERE NOT "IsDeleted" AND "CandidatClientId" IS NOT NULL
ORDER BY "TenantId", "CandidatClientId", "EvaluatedOn" DESC, "Id" DESC;
-- Tenant configuration: the kind of the tenants' client sources, which the code names by id (HostSourceKind.Client).
INSERT INTO "HostSourceKinds" ("Id", "Name", "GroupId") VALUES (1, 'Client', 0) ON CONFLICT DO NOTHING;
SELECT setval(pg_get_serial_sequence('"HostSourceKinds"', 'Id'), (SELECT max("Id") FROM "HostSourceKinds"));
